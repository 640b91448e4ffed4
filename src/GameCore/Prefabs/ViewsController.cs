/*
 * Manages the alternative character models of one player, keeping one active at a time. Views are
 * created lazily from prefabs under the move controller's transform, initialized once and cached
 * in _views. ChangeView hides the current view, drops its bindings and activates the target. It
 * also registers the target's CharacterController in Level.PhysicsControllers. Init must run first
 * because it sets _controller, which GetView and ChangeView use. Layer and collision helpers apply
 * to every cached view, active or not.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Controller;
using GameCore.Data;
using GameCore.Data.MapObjects;

using GameCore.Tools;
using GameCore.UI.Prefab;

namespace GameCore.Prefabs
{
    public class ViewsController : MonoBehaviour
    {
        /// <summary>
        /// Pairs a view type with its instantiated object and the controllers found in its
        /// children.
        /// </summary>
        [Serializable]
        public class View
        {
            public CharacterViewTypes ViewType;
            public GameObject GameObject;
            public AnimationController AnimationController;
            public CharacterController CharacterController;
        }

        MoveController _controller;

        View _defaultView;

        public View CurrentView { get; private set; }
        public CharacterViewTypes DefaultViewType { get { return _defaultView != null ? _defaultView.ViewType : CharacterViewTypes.None; } }
        /// <summary>
        /// Valid only after Init has set a current view.
        /// </summary>
        public Point Position { get { return CurrentView.CharacterController.transform.position.ConvertTopDownTo2D(); } }

        [NonSerialized]
        private ConnectionCollector _currentViewConnections = new ConnectionCollector();
        private List<View> _views = new List<View>();

        public void Init(MoveController controller, CharacterViewTypes defaultView, List<CharacterViewTypes> otherViews = null)
        {
            _controller = controller;

            // Other views are created and hidden at once, so they are initialized and cached
            // before the default becomes current.
            if (otherViews != null && otherViews.Count > 0)
                for (int i = 0, iMax = otherViews.Count; i < iMax; i++)
                {
                    GetView(otherViews[i], controller.transform).GameObject.SetActive(false);
                }

            _defaultView = GetView(defaultView, controller.transform);
            // On a fresh controller there is no current view, so ChangeView only reinitializes and
            // activates the default.
            ChangeView(_defaultView.ViewType);
        }

        public View ChangeView(CharacterViewTypes viewType)
        {
            // Switching to the type that is already active returns early and keeps its bindings.
            if (CurrentView != null && CurrentView.ViewType == viewType)
                return CurrentView;

            if (CurrentView != null)
                ClearView(CurrentView);
            CurrentView = GetView(viewType, _controller.transform);
            ReinitializeView(CurrentView);
            return CurrentView;
        }

        /// <summary>
        /// With no parent this only finds cached views, and it returns null for a type not yet
        /// created.
        /// </summary>
        public View GetView(CharacterViewTypes viewType)
        {
            return GetView(viewType, null);
        }

        void InitView(View view)
        {
            LevelController.instance.toDestroy.Add(view.GameObject);

            // Survivors have collisions disabled against every Exit-tagged object that exists when
            // the view is created, so they can pass through exits.
            if (_controller.playerObject.playerData.role == Role.Survivor)
            {
                var exits = GameObject.FindGameObjectsWithTag("Exit");
                for (int i = 0; i < exits.Length; i++)
                    Physics.IgnoreCollision(view.CharacterController, exits[i].GetComponent<Collider>());
            }

            view.AnimationController.Init(_controller.playerObject);

            var renderers = view.GameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0, iMax = renderers.Length; i < iMax; i++)
                _controller.TransparentObject.AddRenderer(renderers[i]);

            // Local and remote players get a 35-degree slope limit; other players keep the
            // prefab's value.
            if (_controller.playerObject.isLocal || _controller.playerObject.isRemote)
                view.CharacterController.slopeLimit = 35;
        }

        void ClearView(View view)
        {
            _currentViewConnections.Dispose();
            view.GameObject.SetActive(false);
        }

        void ReinitializeView(View view)
        {
            // The CharacterController is enabled only while the player is neither Escaped nor
            // Dead.
            _controller.playerObject.state.Bind(state => view.CharacterController.enabled = state != PlayerState.Escaped && state != PlayerState.Dead).AddTo(_currentViewConnections);

            // Adds or replaces the entry keyed by the player's instance id, so it points to the
            // current view's controller.
            if (!Level.PhysicsControllers.ContainsKey(_controller.playerObject.instanceId))
                Level.PhysicsControllers.Add(_controller.playerObject.instanceId, view.CharacterController);
            else
                Level.PhysicsControllers[_controller.playerObject.instanceId] = view.CharacterController;

            view.GameObject.SetActive(true);
        }

        /// <summary>
        /// Cached views are returned even without a parent; a missing view is instantiated only
        /// when a parent is given.
        /// </summary>
        View GetView(CharacterViewTypes viewType, Transform parent = null)
        {
            var view = FindView(viewType);
            if (view != null) return view;

            if (parent == null) return null;

            var obj = PrefabObject.InstantiatePrefab(viewType.ToPrefabTag(), parent);
            view = new View
            {
                GameObject = obj,
                ViewType = viewType,
                CharacterController = obj.GetComponentInChildren<CharacterController>(),
                AnimationController = obj.GetComponentInChildren<AnimationController>()
            };

            // InitView runs once per view, on creation; a cached view reused by ChangeView is only
            // reinitialized.
            InitView(view);
            _views.Add(view);
            return view;
        }

        View FindView(CharacterViewTypes type)
        {
            for (int i = 0, iMax = _views.Count; i < iMax; i++)
                if (_views[i].ViewType == type)
                    return _views[i];

            return null;
        }

        View FindView(GameObject obj)
        {
            for (int i = 0, iMax = _views.Count; i < iMax; i++)
                if (_views[i].GameObject == obj)
                    return _views[i];

            return null;
        }

        public void SetPhysicalLayer(int layer)
        {
            for (int i = 0, iMax = _views.Count; i < iMax; i++)
            {
                _views[i].CharacterController.gameObject.layer = layer;
            }
        }

        public void PlayDeadAnim()
        {
            for (int i = 0, iMax = _views.Count; i < iMax; i++)
                _views[i].AnimationController.PlayDeadAnim();
        }

        void OnDestroy()
        {
            _currentViewConnections.Dispose();
        }

        public void ChangeLayer(int layer)
        {
            for (int i = 0; i < _views.Count; i++)
                _views[i].CharacterController.gameObject.layer = layer;
        }

        public void IgnoreCollision(Collider collider)
        {
            for (int i = 0; i < _views.Count; i++)
                Physics.IgnoreCollision(collider, _views[i].CharacterController, true);
        }

        /// <summary>
        /// Disables collision for every pair of controllers across both sets; with 2 and 3 views
        /// that is 6 pairs.
        /// </summary>
        public void IgnoreCollision(ViewsController viewsController)
        {
            for (int i = 0; i < _views.Count; i++)
                for (int j = 0; j < viewsController._views.Count; j++)
                    Physics.IgnoreCollision(viewsController._views[j].CharacterController, _views[i].CharacterController, true);
        }
    }
}
