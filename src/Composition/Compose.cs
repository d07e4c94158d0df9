using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CALLENEX.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.Composition
{
    /// <summary>
    /// Makes objects as the engine's scene and prefab files describe them: named objects under a parent,
    /// their components, and serialized fields set by name. Also the small UI pieces many windows share.
    /// </summary>
    internal static class Compose
    {
        private const BindingFlags FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static T Load<T>(string path) where T : UnityEngine.Object => Resources.Load<T>(path);

        /// <summary>
        /// A child of a UI object gets a RectTransform, and every child its parent's layer, as the editor
        /// gives them.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true, bool isUI = false)
        {
            var go = isUI || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.layer = parent.gameObject.layer;
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component =>
            Obj(name, parent, active).AddComponent<T>();

        public static T With<T>(this Component component) where T : Component => component.gameObject.AddComponent<T>();

        /// <summary>
        /// Sets a serialized field, or the backing field of a serialized auto-property, by its name. A
        /// list field takes any sequence of its items.
        /// </summary>
        public static T Set<T>(this T target, string name, object value) where T : class
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, FIELD_FLAGS) ?? type.GetField($"<{name}>k__BackingField", FIELD_FLAGS);
                if (field == null)
                {
                    continue;
                }

                if (value is IEnumerable items && !(value is string) && !field.FieldType.IsInstanceOfType(value))
                {
                    var list = (IList)Activator.CreateInstance(field.FieldType);
                    foreach (var item in items)
                    {
                        list.Add(item);
                    }

                    value = list;
                }

                field.SetValue(target, value);
                return target;
            }

            throw new MissingFieldException(target.GetType().Name, name);
        }

        #region UI pieces

        public static TextMeshProUGUI Text(Transform parent, string name) => Add<TextMeshProUGUI>(name, parent);

        /// <summary>
        /// A text that shows its term's translation.
        /// </summary>
        public static Localize Label(Transform parent, string name, string term = null)
        {
            var localize = Text(parent, name).With<Localize>();
            localize.mTerm = term ?? string.Empty;
            return localize;
        }

        /// <summary>
        /// A world-space text (nodes, pins, links, sound texts). Node and pin titles start with their
        /// Localize off, until the game sets their terms up.
        /// </summary>
        public static Localize WorldLabel(Transform parent, string name, bool isLocalizeEnabled = true)
        {
            var localize = Obj(name, parent, true, true).AddComponent<TextMeshPro>().With<Localize>();
            localize.enabled = isLocalizeEnabled;
            return localize;
        }

        public static Image Image(Transform parent, string name) => Add<Image>(name, parent);

        /// <summary>
        /// A button calling target's method when clicked, with an optional caption.
        /// </summary>
        public static Button Button(Transform parent, string name, Component target = null, string method = null, string term = null)
        {
            var button = Image(parent, name).With<Button>();
            button.targetGraphic = button.GetComponent<Image>();
            if (method != null)
            {
                button.With<ButtonCall>().Set("_target", target).Set("_method", method);
            }

            if (term != null)
            {
                Label(button.transform, "Label", term);
            }

            return button;
        }

        /// <summary>
        /// Makes target's own object a button calling its method.
        /// </summary>
        public static T Clickable<T>(this T target, string method) where T : Component
        {
            var image = target.GetComponent<Image>() ?? target.With<Image>();
            target.With<Button>().targetGraphic = image;
            target.With<ButtonCall>().Set("_target", target).Set("_method", method);
            return target;
        }

        public static UIAnimation Anim(Component target) =>
            target.With<UIAnimation>().Set("_animationType", UIAnimationType.Scale).Set("_showDuration", 0.2f).Set("_hideDuration", 0.2f);

        /// <summary>
        /// Tabs: a selector and a container whose first child is the tab template.
        /// </summary>
        public static UISliderTabs Tabs(Transform parent, string name, bool active = true)
        {
            var tabs = Add<UISliderTabs>(name, parent, active);
            var container = Obj("Elements", tabs.transform).transform;
            var element = Add<UISliderTabsElement>("Tab", container, false).Clickable(nameof(UISliderTabsElement.OnClick));
            element.Set("_localize", Label(element.transform, "Label")).Set("Icon", Image(element.transform, "Icon"));
            return tabs.Set("_selector", Obj("Selector", tabs.transform).transform).Set("_elementsContainer", container);
        }

        /// <summary>
        /// A container holding one inactive template made by template.
        /// </summary>
        public static Transform Rows(Transform parent, string name, Action<Transform> template)
        {
            var container = Obj(name, parent).transform;
            template(container);
            return container;
        }

        public static UIStuffRow StuffRow(Transform parent)
        {
            var row = Add<UIStuffRow>("StuffRow", parent, false);
            var name = Label(row.transform, "Name");
            var stat = Obj("Stat", row.transform);
            return row.Set("_stuffText", name.GetComponent<TextMeshProUGUI>()).Set("_stuffTextLocalized", name)
                .Set("_stuffCountText", Text(row.transform, "Count")).Set("_capacitySlider", Add<Slider>("Capacity", row.transform))
                .Set("_statParentObject", stat).Set("_statIcon", Image(stat.transform, "Icon"))
                .Set("_statImageLevel1", new Sprite()).Set("_statImageLevel2", new Sprite()).Set("_statImageLevel3", new Sprite());
        }

        public static UIStuffShort StuffShort(Transform parent)
        {
            var stuff = Add<UIStuffShort>("Stuff", parent, false);
            var name = Label(stuff.transform, "Name");
            return stuff.Set("_stuffText", name.GetComponent<TextMeshProUGUI>()).Set("_stuffTextLocalized", name)
                .Set("_backgroundImage", stuff.With<Image>());
        }

        public static UIRecipesRow RecipesRow(Transform parent, bool active = false)
        {
            var row = Add<UIRecipesRow>("RecipesRow", parent, active);
            return row.Set("_inputStuffContainer", Rows(row.transform, "In", c => StuffShort(c)))
                .Set("_outputStuffContainer", Rows(row.transform, "Out", c => StuffShort(c)))
                .Set("_timer", Text(row.transform, "Timer")).Set("_slider", Add<Slider>("Progress", row.transform));
        }

        #endregion
    }
}
