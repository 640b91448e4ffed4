/*
 * Keeps UI panels and popup windows in two registries keyed by each component's full type name,
 * and switches their GameObjects on and off. RegisterAll fills both registries from the direct
 * children of a root, and a child that implements both interfaces goes into both. Activate shows
 * the requested panels and hides the others. It spares the rewards panel, types marked through
 * DoNotDeactivate for that one call, and popups not marked through DoNotAnimate. Popups are shown
 * one at a time through SetActivePopup and closed by BackActionCheckPopup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using GameCore.UI.Rewards;
using GameCore.UI.Common;
using UnityEngine;
using pb = global::Google.Protobuf;

namespace GameCore.Common
{
    public class PanelPool : MonoBehaviour
    {
        /// <summary>
        /// DeactivateAll skips the types listed here; matching is by exact type, so subclasses are
        /// not covered.
        /// </summary>
        public static Type[] not_deactivate =
        {
            typeof (AdsController),
        };

        #region Fields

        private Dictionary<string, MonoBehaviour> panel_pool =
            new Dictionary<string, MonoBehaviour>();

        private Dictionary<string, MonoBehaviour> pop_up_windows =
            new Dictionary<string, MonoBehaviour>();

        /// <summary>
        /// Both lists hold full type names and are emptied at the end of each Activate(params
        /// Type[]) call, so they affect only the next call.
        /// </summary>
        private List<string> donotdeactivate = new List<string>();
        private List<string> donotanimatewindow = new List<string>();

        #endregion

        #region Methods

        public T Get<T>() where T : MonoBehaviour, IUIRootNode
        {
            // Returns null when no panel of exactly type T is registered or the stored reference
            // is null.
            if(panel_pool != null)
            {
                string name = typeof(T).FullName;
                if(panel_pool.ContainsKey(name) && panel_pool[name] != null)
                    return panel_pool[name] as T;
            }

            return null;
        }

        public T GetPopup<T>() where T : MonoBehaviour, IUIPopUpWindow
        {
            if(pop_up_windows != null)
            {
                string name = typeof(T).FullName;
                if(pop_up_windows.ContainsKey(name) && pop_up_windows[name] != null)
                    return pop_up_windows[name] as T;
            }

            return null;
        }

        public MonoBehaviour GetByName(string name)
        {
            if(panel_pool != null)
            {
                if(panel_pool.ContainsKey(name) && panel_pool[name] != null)
                    return panel_pool[name];
                // Only the failure is logged, and callers still get null.
                Debug.Log("PanelPool.GetByName failed for " + name);
            }

            return null;
        }


        /// <summary>
        ///     Деактивируем все, кроме предварительно зарегистрированных
        /// </summary>
        public void DeactivateAll()
        {
            // Unlike Activate, this ignores the DoNotDeactivate list and the rewards exemption.
            foreach(var panel in panel_pool.Values)
            {
                if(IsNotDeactivated(panel.GetType())) continue;

                if(panel != null && panel.gameObject != null && panel.gameObject.activeSelf)
                    panel.gameObject.SetActive(false);
            }
        }

        public void DoNotDeactivate(params Type[] panels)
        {
            foreach(var panel in panels)
                donotdeactivate.Add(panel.FullName);
        }

        public void DoNotAnimate(params Type[] panels)
        {
            foreach(var panel in panels)
                donotanimatewindow.Add(panel.FullName);
        }

        /// <summary>
        ///     Активируем только переданные в autaParams (открыть может быть несколько окон)
        /// </summary>
        public void Activate(params Type[] panels)
        {
            // Names of the requested types, compared against the registry keys.
            var new_window_names = new List<string>();
            foreach(var p in panels)
                new_window_names.Add(p.FullName);

            var all_windows_that_would_not_be_deactivated = new List<string>();
            // This method never toggles the rewards panel, whether it is requested or not.
            all_windows_that_would_not_be_deactivated.Add(UIRewards.instance.GetType().FullName);

            MonoBehaviour old_window = null;
            MonoBehaviour new_popup = null;

            foreach(var name in panel_pool.Keys)
            {
                if(all_windows_that_would_not_be_deactivated.Contains(name)) continue;
                // A DoNotDeactivate type is left as it is unless it is itself requested, in which
                // case it falls through and is shown.
                if(!new_window_names.Contains(name) && donotdeactivate.Contains(name)) continue;
                // Popups not marked through DoNotAnimate are skipped here, so their active state
                // is left to the popup methods.
                if(pop_up_windows.ContainsKey(name) && !donotanimatewindow.Contains(name))
                {
                    if(panel_pool[name].gameObject.activeSelf)
                        old_window = panel_pool[name];

                    if(new_window_names.Contains(name))
                        new_popup = panel_pool[name];

                    continue;
                }

                // Every remaining panel ends up active exactly when it was requested.
                panel_pool[name].gameObject.SetActiveSafe(new_window_names.Contains(name));
            }

            donotdeactivate.Clear();
            donotanimatewindow.Clear();
        }

        /// <summary>
        /// Only turns the panel on; other panels are not hidden.
        /// </summary>
        public void Activate<T>() where T : MonoBehaviour, IUIRootNode
        {
            if(panel_pool != null)
            {
                string name = typeof(T).FullName;
                if(panel_pool.ContainsKey(name) && panel_pool[name] != null)
                    if(!panel_pool[name].gameObject.activeSelf)
                        panel_pool[name].gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("PanelPool is null");
            }
        }

        public void ActivateSingle(Type panel)
        {
            if(panel_pool != null)
            {
                string name = panel.FullName;
                if(panel_pool.ContainsKey(name) && panel_pool[name] != null)
                    if(!panel_pool[name].gameObject.activeSelf)
                        panel_pool[name].gameObject.SetActive(true);
            }
        }

        public void SetActivePopup(string panelName)
        {
            if(pop_up_windows != null)
            {
                // A null name hides every popup.
                if(panelName == null)
                {
                    foreach(var wind_name in pop_up_windows.Keys.ToList())
                        pop_up_windows[wind_name].gameObject.SetActiveSafe(false);
                }
                else if(pop_up_windows.ContainsKey(panelName) && pop_up_windows[panelName] != null)
                {
                    foreach(var wind_name in pop_up_windows.Keys.ToList())
                        if(wind_name != panelName)
                            pop_up_windows[wind_name].gameObject.SetActiveSafe(false);
                    pop_up_windows[panelName].gameObject.SetActiveSafe(true);
                }
                else
                {
                    // An unknown name, or one whose stored popup is null, only logs an error and
                    // changes nothing.
                    Debug.LogError("Запрошенный Popup не найден: " + panelName);
                }
            }
        }

        public bool BackActionCheckPopup()
        {
            var wind_active = false;
            foreach(var wind_name in pop_up_windows.Keys.ToList())
                if(pop_up_windows[wind_name].gameObject.activeSelf)
                {
                    pop_up_windows[wind_name].gameObject.SetActiveSafe(false);
                    // The queued action is called once for each popup that was open, so two open
                    // popups trigger two calls.
                    ActionQueueController.Inst.CallAction();
                    wind_active = true;
                }

            // True when at least one popup was open and has been closed.
            return wind_active;
        }


        public void Register(MonoBehaviour panel)
        {
            if(panel_pool != null)
            {
                string name = panel.GetType().FullName;
                // Registering another instance of the same type replaces the earlier one.
                panel_pool[name] = panel;
            }
        }

        public void RegisterPopUp(MonoBehaviour panel)
        {
            if(pop_up_windows != null)
            {
                string name = panel.GetType().FullName;
                pop_up_windows[name] = panel;
            }
        }

        public void RegisterAll(GameObject root)
        {
            // Only direct children are inspected; deeper descendants are not registered.
            for(int i = 0; i < root.transform.childCount; ++i)
            {
                var node = root.transform.GetChild(i).gameObject;
                var panel = node.GetComponent<IUIRootNode>() as MonoBehaviour;
                var popup = node.GetComponent<IUIPopUpWindow>() as MonoBehaviour;

                if(panel != null)
                    Register(panel);
                if(popup != null)
                    RegisterPopUp(popup);
            }
        }

        public bool IsNotDeactivated(Type st)
        {
            foreach(Type t in not_deactivate)
                if(t == st)
                    return true;
            return false;
        }

        #endregion
    }
}
