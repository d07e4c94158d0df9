using System.Linq;
using CALLENEX.Data;
using CALLENEX.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Game.Tests.Links
{
    /// <summary>
    /// The player's pointer on the graph: the mouse set in world terms and the pointer handlers of
    /// pins, links and nodes called as the event system calls them.
    /// </summary>
    internal static class LinkPlay
    {
        private static PointerEventData Left => new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };

        public static int Stock(string stuff) =>
            DataManager.GraphData.GlobalStuffStorage[DataManager.GraphData.CurrentLocation.ID][DataManager.GetConfig<StuffType>("stuff." + stuff)];

        public static Vector3 End(this BaseLink link, PinType type)
        {
            var spline = link.GetComponent<Dreamteck.Splines.SplineComputer>();
            return spline.GetPoint(type == PinType.Out ? 0 : spline.pointCount - 1).position;
        }

        /// <summary>
        /// The node of that ID, or the first whose ID is that name and a suffix (the level's own nodes).
        /// </summary>
        public static BaseNode Node(string id) => DataManager.GraphData.GraphNodes.First(i => i.ID == id || i.ID.StartsWith(id + "_"));

        public static BasePin Pin(this BaseNode node, PinType type) => node.PinsList.First(i => i.Config.PinType == type);

        public static void MouseAt(Vector3 world) =>
            Mouse.current.position.SetValue(Amulet.ServiceLocator.Current.Get<CameraManager>().MainCamera.WorldToScreenPoint(world));

        /// <summary>
        /// Presses on from, moves onto to (or to a point off any pin when to is null) and releases.
        /// </summary>
        public static void Drag(BasePin from, BasePin to, Vector3 offPin = default)
        {
            MouseAt(from.transform.position);
            from.OnPointerEnter(Left);
            from.OnPointerDown(Left);
            from.OnPointerExit(Left);
            MouseAt(to == null ? offPin : to.transform.position);
            to?.OnPointerEnter(Left);
            from.OnDrag(Left);
            from.OnPointerUp(Left);
            to?.OnPointerExit(Left);
        }

        /// <summary>
        /// Takes the link by its end at the pin end, drags it onto to (or off any pin) and releases.
        /// </summary>
        public static void DragEnd(BaseLink link, BasePin end, BasePin to, Vector3 offPin = default)
        {
            MouseAt(end.transform.position);
            link.OnPointerDown(Left);
            MouseAt(to == null ? offPin : to.transform.position);
            to?.OnPointerEnter(Left);
            link.OnDrag(Left);
            link.OnPointerUp(Left);
            to?.OnPointerExit(Left);
        }

        /// <summary>
        /// A press and release on the node without moving it: the inspector opens.
        /// </summary>
        public static void ClickNode(BaseNode node) =>
            Boot.GameBoot.Open(WindowType.Inspector, () =>
            {
                MouseAt(node.Center);
                node.OnPointerDown(Left);
                node.OnPointerUp(Left);
            });

        /// <summary>
        /// Clicks the tab of the given option (a term's ID) under root, a frame later, as a player can:
        /// tabs place their selector on the frame after they show.
        /// </summary>
        public static void ClickTab(Component root, string option)
        {
            EngineLoop.Step();
            root.GetComponentsInChildren<UISliderTabsElement>().First(i => i.BaseData.ID == option).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Whether the node shows the production status icon of that name: a shown icon stands higher
        /// than the hidden ones.
        /// </summary>
        public static bool IsStatusShown(BaseNode node, string icon)
        {
            var icons = node.GetComponentsInChildren<SpriteRenderer>(true).Where(i => i.transform.parent.name == "ProductionStatus" && i.name != "Mask").ToList();
            return icons.First(i => i.name == icon).transform.localPosition.y - icons.Min(i => i.transform.localPosition.y) > 1f;
        }

        public static void DragNode(BaseNode node, Vector3 by)
        {
            MouseAt(node.transform.position);
            node.OnPointerDown(Left);
            MouseAt(node.transform.position + by);
            node.OnDrag(Left);
            node.OnPointerUp(Left);
        }
    }
}
