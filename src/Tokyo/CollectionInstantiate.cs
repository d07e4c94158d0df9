using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tokyo
{
    public static class CollectionInstantiate
    {
        /// <summary>
        /// Shows one child view per model, in order, under a container whose first child is the
        /// template: children already there are reused, missing ones are cloned from the template,
        /// and those beyond the models are deactivated. Each view is activated before init runs
        /// (init may hide it again).
        /// </summary>
        public static List<TView> Update<TView, TModel>(Transform container, IEnumerable<TModel> models, Action<TView, TModel> init)
            where TView : Component
        {
            var views = new List<TView>();
            GameObject template = container.GetChild(0).gameObject;

            foreach (TModel model in models)
            {
                GameObject child = views.Count < container.childCount
                    ? container.GetChild(views.Count).gameObject
                    : Object.Instantiate(template, container);
                child.SetActive(true);

                var view = child.GetComponent<TView>();
                views.Add(view);
                init(view, model);
            }

            for (int i = views.Count; i < container.childCount; i++)
            {
                container.GetChild(i).gameObject.SetActive(false);
            }

            return views;
        }
    }
}
