/*
 * Keeps a list of "name: value" labels, one per key, cloned from a template under this object and
 * arranged by a grid. Adding or removing a key repositions the grid, while updating an existing
 * key only rewrites its text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI
{

    public class UIDebugListInfo : MonoBehaviour
    {
        static UIDebugListInfo _inst;
        /// <summary>
        /// Found in the scene on first access and cached. The search repeats while no instance
        /// exists.
        /// </summary>
        public static UIDebugListInfo Inst { get { return _inst ?? (_inst = FindObjectOfType<UIDebugListInfo>()); } }

        [SerializeField] UIGrid _grid;
        [SerializeField] UILabel _template;

        string _format = "{0}: {1}";

        Dictionary<string, UILabel> _labels = new Dictionary<string, UILabel>();

        public void Clear()
        {
            foreach (var label in _labels.Values)
            {
                Destroy(label.gameObject);
            }
            _labels.Clear();
            _grid.Reposition();
        }

        public void Reposition()
        {
            _grid.Reposition();
        }

        public void AddOrUpdate(string label, string value)
        {
            UILabel found = null;
            // An existing key only gets its text rewritten. The count is unchanged, so no
            // reposition is needed.
            if (_labels.TryGetValue(label, out found))
            {
                found.text = string.Format(_format, label, value);
            }
            else
            {
                AddNew(label, value);
                _grid.Reposition();
            }
        }

        UILabel AddNew(string label, string value)
        {
            // The clone is activated regardless of the template's own active state.
            var labelGo = NGUITools.AddChild(this.gameObject, _template.gameObject);
            var found = labelGo.GetComponent<UILabel>();
            found.gameObject.SetActiveSafe(true);
            found.text = string.Format(_format, label, value);
            // Dictionary.Add would throw on a duplicate key, but AddNew is called only after a
            // TryGetValue miss.
            _labels.Add(label, found);
            return found;
        }

        public void Remove(string label)
        {
            UILabel found = null;
            // Removing an unknown key does nothing.
            if (!_labels.TryGetValue(label, out found)) return;
            Destroy(found.gameObject);
            _labels.Remove(label);
            _grid.Reposition();
        }
    }

}
