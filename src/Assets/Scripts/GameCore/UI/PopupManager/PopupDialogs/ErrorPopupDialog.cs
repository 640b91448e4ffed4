/*
 * Shows an error popup whose header, description, button text and exit action may each be supplied
 * by the caller. Each label falls back from the caller's text, to the localization for this
 * popup's own type, and then to that of the generic Error type. The exit button runs the caller's
 * action when one is given. Otherwise ErrorOfGameVersion calls NetSystem.GoToMarket, ErrorOfQuit
 * calls Application.Quit, and every other type uses OnClickExit with no action. The constructor
 * stores all overrides first and then calls Initialize.
 */
using System;

namespace Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs
{
    public class ErrorPopupDialog : PopupDialogBase
    {
        private Action action;
        private string customHeaderLabel;
        private string customDescriptionLabel;
        private string customButtonLabel;

        public ErrorPopupDialog(PopupType type, PriorityOfPopupDialog priority, UnityEngine.GameObject source,
            UnityEngine.Transform parentGOTransform,
            string customHeaderLabel = null,
            string customDescriptionLabel = null,
            string customButtonLabel = null,
            System.Action action = null)
            : base(type, priority, source, parentGOTransform)
        {
            this.customHeaderLabel = customHeaderLabel;
            this.customDescriptionLabel = customDescriptionLabel;
            this.customButtonLabel = customButtonLabel;
            this.action = action;

            // Called last, so the override fields are already set for any code it reaches.
            Initialize();
        }

        protected override void InitializeCallbacks()
        {
            // A caller-supplied action takes precedence over every type-specific case below,
            // including the version and quit cases.
            if (action != null)
            {
                this.InitializeCallback(buttonExit, OnClickExit(action));
                return;
            }
            switch (Type)
            {
                case PopupType.ErrorOfGameVersion:
                    this.InitializeCallback(buttonExit, OnClickExit(() => { Net.NetSystem.GoToMarket(); }));
                    break;
                case PopupType.ErrorOfQuit:
                    this.InitializeCallback(buttonExit, OnClickExit(() => { UnityEngine.Application.Quit(); }));
                    break;
                default:
                    this.InitializeCallback(buttonExit, OnClickExit());
                    break;
            }
        }

        protected override void InitializeLabels()
        {
            // Each ?? step falls through only on null, so an empty string from the caller or the
            // localization is shown as it is. Example: with no custom header and no header for
            // this Type, the Error type's header is used.
            this.InitializeLabel(labelHeader, customHeaderLabel ??
                                              this.GetLocalization(LabelType.Header) ??
                                              this.GetLocalization(LabelType.Header, PopupType.Error));

            this.InitializeLabel(labelDescription, customDescriptionLabel ??
                                                   this.GetLocalization(LabelType.Description) ??
                                                   this.GetLocalization(LabelType.Description, PopupType.Error));

            this.InitializeButtonLabel(buttonExit, customButtonLabel ??
                                                   this.GetLocalization(LabelType.ButtonExit) ??
                                                   this.GetLocalization(LabelType.ButtonExit, PopupType.Error));
        }
    }
}
