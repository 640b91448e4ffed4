using UnityEngine;
using System.Collections.Generic;
using Galvaro;
using Galvaro.Tools;
using GameCore.Common.AudioSystem;
using ResourceCollection;
using GameCore.UI;

namespace GameCore.UI.CharacterSelection {
    public class UICharacterSelection_SkillAnchor : MonoBehaviour {

        #region Variables

        /// <summary>
        /// Minimum character level for each slot, indexed by skillPos 0 to 2. The maniak and
        /// survival tables hold the same values.
        /// </summary>
        private static int[] levelsRequirementSurvival = new int[] { 0, 5, 10 };
        private static int[] levelsRequirementManiak = new int[] { 0, 5, 10 };


        /// <summary>
        /// Shared by all anchors. The first anchor to wake fills it with itself and two clones.
        /// </summary>
        public static List<UICharacterSelection_SkillAnchor> anchorList = new List<UICharacterSelection_SkillAnchor>();

        private int levelRequire;

        public UIWidget objThis;
        public UIWidget objLight;
        public UILabel labelLevel;
        public const float alphaDiv = 0.02f; // Скорость изменения прозрачности объекта
        private float lightAlpha; // Прозрачность подсветки

        private GameObject skillObj;
        private int skillPos;
        /// <summary>
        /// -1 means an empty slot or no selected character. The setter writes to player storage and
        /// needs a selected character.
        /// </summary>
        private int skillId {
            get {
                if (UICharacterSelection.characterSelected == null)
                    return -1;
                return StoragePlayerDataOperations.GetSkillAnchor(UICharacterSelection.characterSelected.charId, this.skillPos);
            }
            set {
                StoragePlayerDataOperations.SetSkillToAnchor(UICharacterSelection.characterSelected.charId, this.skillPos, value);
            }
        }

        private bool isSkillDragNear = false;
        private bool isAwaked = false;
        /// <summary>
        /// Also stores levelRequire as a side effect. UpdateState and the tooltips read that field
        /// after evaluating this.
        /// </summary>
        private bool checkLevelRequirement {
            get {
                if (UICharacterSelection.characterSelected == null)
                    return false;
                else {
                    levelRequire = 0;
                    if (UICharacterSelection.characterSelected.isManiakValue) {
                        levelRequire = levelsRequirementManiak[skillPos];
                    }
                    else {
                        levelRequire = levelsRequirementSurvival[skillPos];
                    }
                    return UICharacterSelection.characterSelected.getLevelValue >= levelRequire;
                }
            }
        }

        /// <summary>
        /// Sums local positions from tr up to and including the selection root, ignoring rotation
        /// and scale. Example: tr at (10,0), parent at (5,0), root at (100,0) gives (115,0). Stops
        /// at the hierarchy top if the root is never met.
        /// </summary>
        public static UnityEngine.Vector3 CalculateVector(Transform tr) {
            Vector3 v = tr.localPosition;
            while (tr != null && tr != UICharacterSelection.instance.transform) {
                if (tr.parent == null) {
                    return v;
                }
                tr = tr.parent;
                v += tr.localPosition;
            }
            return v;
        }

        public UI2DSprite sprIco {
            get {
                return skillObj.transform.Find("Ico").GetComponent<UI2DSprite>();
            }
        }
        public UI2DSprite sprFrame {
            get {
                return skillObj.transform.Find("Frame").GetComponent<UI2DSprite>();
            }
        }

        public static UICharacterSelection_SkillAnchor draggedAnchor = null;
        #endregion

        #region Unity

        /// <summary>
        /// Also called from UpdateState and AddElement. The isAwaked flag makes repeated calls
        /// return at once.
        /// </summary>
        public void Awake() {
            if (isAwaked) {
                return;
            }
            else {
                // The anchor adds itself before cloning because each clone's Awake checks Count ==
                // 0. That check stops the clones from spawning more slots. The clones sit 200 and
                // 400 units below.
                if (anchorList.Count == 0) {
                    anchorList.Add(this);
                    AddElement(-200, 1);
                    AddElement(-400, 2);
                }
            }

            objLight.alpha = 0;

            // The slot's icon is an instance of the shared element prefab. It stays blank until
            // UpdateState fills it.
            skillObj = NGUITools.AddChild(this.gameObject, UICharacterSelection.instance.objPrefabSkillElement);
            skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
            skillObj.transform.Find("Frame").SetActiveSafe(false);
            skillObj.transform.Find("Upgrade").SetActiveSafe(false);

            // Dragging from an empty slot clears draggingElement, so nothing is dragged. Otherwise
            // this slot becomes the drag source and its skill is selected.
            EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, new EventDelegate.Callback(() => {
                if (skillId < 0) {
                    UICharacterSelection_SkillElement.draggingElement = null;
                    return;
                }
                draggedAnchor = this;
                if (UICharacterSelection_SkillElement.selectedElement != UICharacterSelection_SkillElement.GetElementWithId(skillId)) {
                    UICharacterSelection_SkillElement.SelectElement(UICharacterSelection_SkillElement.GetElementWithId(skillId));
                }
                UICharacterSelection_SkillElement.draggingElement = UICharacterSelection_SkillElement.GetElementWithId(skillId);
            }));
            // The drop is resolved only when the slot held a skill. Drag state is cleared either
            // way.
            EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, new EventDelegate.Callback(() => {
                if (skillId >= 0) {
                    OnCancelDragSkill();
                }
                draggedAnchor = null;
                UICharacterSelection_SkillElement.draggingElement = null;
            }));

            EventDelegate.Add(skillObj.transform.Find("Ico").GetComponent<GalvaroSimpleButton>().onClick, new EventDelegate.Callback(() => {
                OnPress();
            }));

            this.gameObject.name = "SkillAnchor_" + skillPos.ToString();
            isAwaked = true;

            // Only the first anchor triggers the refresh. Its clones already exist at this point.
            if (this == anchorList[0]) {
                UICharacterSelection_SkillElement.TotalUpdate();
            }
        }

        private void UpdateState() {
            Awake();
            if (skillObj == null) {
                Debug.LogError("NULL SKILL OBJ");
                return;
            }

            if (UICharacterSelection.characterSelected == null)
                return;

            // A locked slot is emptied in storage, so a skill equipped earlier cannot stay in it.
            if (!checkLevelRequirement) {
                objThis.color = Color.gray;
                objLight.gameObject.SetActiveSafe(false);
                labelLevel.gameObject.SetActiveSafe(true);
                labelLevel.text = levelRequire.ToString() + " ур";
                skillId = -1;
                skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
                skillObj.transform.Find("Frame").SetActiveSafe(false);
                skillObj.transform.Find("Selected").SetActiveSafe(false);
            }
            else {
                objThis.color = Color.white;
                objLight.gameObject.SetActiveSafe(true);
                labelLevel.gameObject.SetActiveSafe(false);
                if (skillId < 0) {
                    skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
                    skillObj.transform.Find("Frame").SetActiveSafe(false);
                    skillObj.transform.Find("Selected").SetActiveSafe(false);
                }
                else {
                    skillObj.transform.Find("Frame").SetActiveSafe(true);
                    skillObj.transform.Find("Selected").SetActiveSafe(true);
                    // Expects GetElementWithId to return an element for any stored id.
                    skillObj.transform.Find("Selected").GetComponent<UI2DSprite>().color = ColorCollection.inst.GetSkillLevelColor(UICharacterSelection_SkillElement.GetElementWithId(skillId).skillLevel);

                    skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = UICharacterSelection_SkillElement.GetElementWithId(skillId).sprIco.sprite2D;
                    skillObj.transform.Find("Frame").GetComponent<UIWidget>().color = UICharacterSelection_SkillElement.GetElementWithId(skillId).sprFrame.color;
                    skillObj.transform.Find("Frame").gameObject.SetActive(UICharacterSelection_SkillElement.GetElementWithId(skillId).sprFrame.gameObject.activeSelf);
                }
            }
        }

        private void AddElement(float divY, int pos) {
            Transform newObj = NGUITools.AddChild(this.transform.parent.gameObject, this.gameObject).transform;
            newObj.GetComponent<UICharacterSelection_SkillAnchor>().skillPos = pos;
            newObj.GetComponent<UICharacterSelection_SkillAnchor>().Awake();
            newObj.localPosition = this.transform.localPosition + Vector3.up * divY;
            anchorList.Add(newObj.GetComponent<UICharacterSelection_SkillAnchor>());
        }
        private void OnPress() {
            if (skillId < 0) {
                AudioManager.Play("departure_notification");
                if (checkLevelRequirement) {
                    TooltipManager.instance.SetSpeachText(this.gameObject, "Перенесите сюда умение, которое\nхотите использовать в матче", 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65);
                }
                else {
                    TooltipManager.instance.SetSpeachText(this.gameObject, "Ячейка откроется на " + levelRequire.ToString() + " уровне", 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65);
                }
            }
            else {
                UICharacterSelection_SkillElement.GetElementWithId(this.skillId).OnPress();
            }
        }

        private void Update() {
            if (UICharacterSelection_SkillElement.draggingElement == null) {
                // Target glow: 0.75 while an item description is shown, 0 when idle. During a drag
                // it is 1 near this slot and 0.5 elsewhere.
                if (TooltipManager.isActiveItemDescription) lightAlpha = 0.75f;
                else lightAlpha = 0;
            }
            else {
                if (IsNearDraggingSkill())
                    lightAlpha = 1;
                else
                    lightAlpha = 0.5f;
            }
            // Moves alpha by at most alphaDiv per frame, so it depends on frame rate. Going from 0
            // to 1 takes 50 frames.
            objLight.alpha = FloatToAmount(lightAlpha, alphaDiv, objLight.alpha);
        }
        /// <summary>
        /// Caches isSkillDragNear, which OnCancelDragSkill reads on drop. The value is as of the
        /// last Update.
        /// </summary>
        bool IsNearDraggingSkill() {
            if (draggedAnchor == null) {
                // A drag from the skill list is measured from the element's frame. A drag from a
                // slot is measured from that slot's icon.
                isSkillDragNear = IsNear(UICharacterSelection_SkillElement.draggingElement.transform.Find("SkillFramePrefab"));
            }
            else {
                isSkillDragNear = IsNear(draggedAnchor.sprIco.transform);
            }
            return isSkillDragNear;
        }
        private bool IsNear(Transform item) {
            // Near means within 100 units in selection-root space.
            return Vector3.Distance(UICharacterSelection.GetRelativeLocalPosition(this.transform), UICharacterSelection.GetRelativeLocalPosition(item)) <= 100f;
        }

        /// <summary>
        /// Steps val toward amount by div without overshooting, for positive div. Example: amount
        /// 1, div 0.02, val 0.99 gives 1, not 1.01.
        /// </summary>
        public static float FloatToAmount(float amount, float div, float val)
        {
            if (val > amount) {
                val -= div;
                if (val < amount) {
                    val = amount;
                }
            }
            else if (val < amount) {
                val += div;
                if (val > amount) {
                    val = amount;
                }
            }
            return val;
        }

        public static void OnCancelDragSkill() {
            bool isAnyAnchor = false;
            foreach (var item in anchorList) {
                if (item.isSkillDragNear) {
                    isAnyAnchor = true;
                    if (item.checkLevelRequirement) {
                        AudioManager.Play("water-drop03");
                        // The source slot, if any, is left unchanged here.
                        item.skillId = UICharacterSelection_SkillElement.draggingElement.skillID;
                    }
                    else {
                        AudioManager.Play("departure_notification");
                        TooltipManager.instance.SetSpeachText(item.gameObject, "Ячейка откроется на " + item.levelRequire.ToString() + " уровне", 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65);
                    }
                }
            }
            // When the drop lands on no slot and the drag started from a slot, that slot is
            // emptied.
            if (!isAnyAnchor) {
                AudioManager.Play("departure_notification");
                if (UICharacterSelection_SkillAnchor.draggedAnchor != null) {
                    UICharacterSelection_SkillAnchor.draggedAnchor.skillId = -1;
                }
            }
            UICharacterSelection_SkillElement.TotalUpdate();
        }
        /// <summary>
        /// Clears every slot in storage for the selected character, which the skillId setter
        /// requires.
        /// </summary>
        public static void TotalReset() {
            foreach (var anchor in anchorList) {
                anchor.skillId = -1;
            }
            UICharacterSelection_SkillElement.TotalUpdate();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Refreshes every slot. UpdateState also wakes any anchor that has not run Awake yet.
        /// </summary>
        public static void TotalUpdate() {
            foreach (var anchor in anchorList) {
                anchor.UpdateState();
            }
        }
        #endregion

        #region Events

        #endregion

    }
}
