using System.Linq;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;
using static Game.Tests.Progress.Play;

namespace Game.Tests.Progress
{
    public class LocationTests
    {
        private static readonly Vector3Int MountainsForestTile = new Vector3Int(1705, 65, 0);

        [Fact]
        public void Switches_to_a_mission_zone_and_back_keeping_each_camera_within_its_limits()
        {
            NewGame();
            var titleBar = Panel(PanelType.TitleBar);
            var forest = Object.FindObjectOfType<ResourceZoneManager>().ResourceZones.First(i => i.Config.ID == "resourcezone.forest");
            Assert.Equal(new Vector3(40f, 140f, -10f), Cameras.VirtualCameraPosition);
            Assert.False(forest.Tilemap.HasTile(MountainsForestTile));

            // Pan right in the heartland, then zoom all the way out and in: the view stays inside it.
            Input.OnCameraMoveKeyboard(new InputValue(Vector2.right));
            EngineLoop.Step(60);
            Input.OnCameraMoveKeyboard(new InputValue(Vector2.zero));
            Assert.True(Cameras.VirtualCameraPosition.x > 45f);
            for (var i = 0; i < 30; i++)
            {
                Input.OnCameraZoom(new InputValue(Vector2.down));
                EngineLoop.Step();
            }

            // The heartland is 98 tiles high inside its border: the view may grow to half of that.
            Assert.Equal(49f, Cameras.MainCamera.orthographicSize);
            Assert.Equal(150f, Cameras.VirtualCameraPosition.y);
            for (var i = 0; i < 30; i++)
            {
                Input.OnCameraZoom(new InputValue(Vector2.up));
                EngineLoop.Step();
            }

            Assert.Equal(16f, Cameras.MainCamera.orthographicSize);

            // Over a panel the wheel does not zoom the map.
            EventSystem.current.ObjectsUnderPointer.Add(Panel(PanelType.QuestPanel).gameObject);
            Input.OnCameraZoom(new InputValue(Vector2.down));
            EngineLoop.Step();
            EventSystem.current.ObjectsUnderPointer.Clear();
            Assert.Equal(16f, Cameras.MainCamera.orthographicSize);
            var heartlandView = Cameras.VirtualCameraPosition;

            // The compass lists the other locations; the mountains' shortcut fades over to them.
            GameBoot.Click(titleBar, "Compass");
            var shortcuts = titleBar.GetComponentsInChildren<UILocationTitleBarShortcutButton>();
            Assert.Equal(3, shortcuts.Length);
            Switch(() => shortcuts[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke());
            Assert.Equal("location.mountains", Location.ID);
            Assert.Equal(new Vector3(1800f, 110f, -10f), Cameras.MainCamera.transform.position);
            Assert.True(forest.Tilemap.HasTile(MountainsForestTile));
            Assert.False(GraphManager.IsGlobalChangesLock);

            // Panning far to the right stops at the mountains' east border.
            Input.OnCameraMoveKeyboard(new InputValue(Vector2.right));
            EngineLoop.Step(600);
            Input.OnCameraMoveKeyboard(new InputValue(Vector2.zero));
            var mountainsView = Cameras.VirtualCameraPosition;
            Assert.Equal(1930f - 1f - 16f * Cameras.MainCamera.aspect, mountainsView.x, 3);

            // Back returns to the heartland's own view; its mission node's button goes to the mountains' one.
            Switch(() => GameBoot.Click(titleBar, "Back"));
            Assert.Equal("location.master", Location.ID);
            Assert.Equal(heartlandView, Cameras.VirtualCameraPosition);
            var missionNode = DataManager.GraphData.GetNodeByEntityID("Mountains_19d8a996-7f02-4e37-9015-95c0e086990d");
            GameBoot.Open(WindowType.Inspector, () => missionNode.OnPointerUp(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }));
            var goToMission = GameBoot.UI.GetWindowByType(WindowType.Inspector).GetComponentsInChildren<UIButton>().Single();
            Switch(() => goToMission.onClick.Invoke());
            Assert.Equal("location.mountains", Location.ID);
            Assert.Equal(mountainsView, Cameras.VirtualCameraPosition);
            Assert.False(GameBoot.UI.HasOpenedWindow);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
