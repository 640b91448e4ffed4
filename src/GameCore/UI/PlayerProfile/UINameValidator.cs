/*
 * Checks a nickname typed into an input field and saves it when it passes. Awake hooks the field's
 * change event so that it starts one coroutine. While the field stays selected, that coroutine
 * checks each new value and reverts it to the last accepted text when a check fails. When the
 * field loses selection, the coroutine hands the final text to Validation. Validation applies the
 * whole-name rules in order and stops at the first failure with a tooltip and an error sound;
 * otherwise it starts the save request if the name differs from the profile's. Every message
 * appears as a tooltip above the input field.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.Net.Rest;

namespace GameCore.UI.PlayerProfile
{
    public class UINameValidator : MonoBehaviour {

        /// <summary>
        /// isInit is set at the end of Awake. isActive is true while the watching coroutine runs,
        /// so further change events do not start a second one.
        /// </summary>
        private bool isInit;
        private bool isActive;

        public UIInput inputNickName;
        private string localizationText = string.Empty;

        /// <summary>
        /// Whole-name rule: 2 to 15 characters, letters and digits with inner spaces, and a letter
        /// or digit first and last. A 16-character name fails here with the character-error
        /// message, not the length one.
        /// </summary>
        public Regex allowableChar = new Regex(@"^[a-zA-Z0-9][a-zA-Z0-9 ]{0,13}[a-zA-Z0-9]$");
        /// <summary>
        /// Fails, among other cases, when the first character is whitespace, which is the case its
        /// message describes.
        /// </summary>
        public Regex FirstAndLastChar = new Regex(@"^(\S[a-zA-Z0-9]*)[a-zA-Z0-9 ]{0,13}([a-zA-Z0-9]*)$");
        public Regex FirstChar = new Regex(@"[a-zA-Z0-9]");
        public Regex OtherChar = new Regex(@"[a-zA-Z0-9 ]");

        /// <summary>
        /// The largest number of space or tab separators that CheckSpaceToUserName allows.
        /// </summary>
        public int maxSpace = 1;

        public void Awake()
        {
            EventDelegate.Add(inputNickName.onChange, () =>
                {
                    if (isInit && !isActive)
                    {
                        StartCoroutine(WaitUnselectedField());
                    }
                }
            );

            isInit = true;
        }

        private IEnumerator WaitUnselectedField()
        {
            isActive = true;

            // Holds the last accepted text, starting from the stored profile name; a failed check
            // restores the field to it.
            string lastName = Profile.Inst.value.UserName.value;

            while (inputNickName.isSelected)
            {
                // Only changed text is checked, so a value just reverted to lastName is not
                // checked again on the next frame.
                if (inputNickName.value != lastName)
                {
                    bool isCorrectName = false;

                    // A single space as the whole value is cleared. The empty value then passes
                    // the checks below and becomes lastName.
                    if (inputNickName.value == " ")
                    {
                        localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_NameNotBeginWithSpace");
                        SendMessageErorrValidation(localizationText);

                        inputNickName.value = string.Empty;
                    }

                    // Every character is checked, so one edit can show several tooltips. The first
                    // character must be a letter or digit; later ones may also be a space.
                    for (int i = 0; i < inputNickName.value.Length; i++)
                    {               
                        char letter = inputNickName.value[i];

                        if (i == 0)
                        {
                            if (!FirstChar.IsMatch(letter.ToString()))
                            {
                                localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_CharNotValid");
                                SendMessageErorrValidation(localizationText);

                                // isCorrectName is set whenever a check fails, and that reverts
                                // the field below.
                                isCorrectName = true;
                            }
                        }
                        else
                        {
                            if (!OtherChar.IsMatch(letter.ToString()))
                            {
                                localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_CharEnglish");
                                SendMessageErorrValidation(localizationText);
                                isCorrectName = true;
                            }
                        }
                    }

                    if(!CheckSpaceToUserName(inputNickName.value))
                    {
                        localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_OneSpace");
                        SendMessageErorrValidation(localizationText);

                        isCorrectName = true;
                    }

                    if (isCorrectName)
                    {
                        inputNickName.value = lastName;
                    }
                    else
                    {
                        lastName = inputNickName.value;
                    }
                }

                // Yields one frame per pass, so the checks run at most once per frame while the
                // field has focus.
                yield return null;
            }
            isActive = false;

            // Deselecting the field is what triggers the full validation and the save.
            Validation(inputNickName.value);
        }

        public void Validation(string username)
        {
            // Checked first, so indexing the last character below cannot run on an empty string.
            if (username.Length < 2)
            {
                AudioManager.Play("menu_error");
                ShowTooltipWrongLength();
                return;
            }

            if (username[username.Length-1].ToString() == " ")
            {
               
                localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_noSpaceOnLastCharName");
                SendMessageErorrValidation(localizationText);

                AudioManager.Play("menu_error");
                return;
            }

            if (!FirstAndLastChar.IsMatch(username))
            {
                localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_noSpaceOnFirstCharName");
                SendMessageErorrValidation(localizationText);

                AudioManager.Play("menu_error");
                return;
            }

            if (!CheckSpaceToUserName(username))
            {
                localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_OneSpace");
                SendMessageErorrValidation(localizationText);

                AudioManager.Play("menu_error");
                return;
            }

            if (!allowableChar.IsMatch(username))
            {
                localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_CharError");
                SendMessageErorrValidation(localizationText);

                AudioManager.Play("menu_error");
                return;
            }

            // An unchanged name plays no sound and sends no request.
            if (username != Profile.Inst.value.UserName.value)
            {
                AudioManager.Play("menu_click");
                StartCoroutine(WaitForSaveUsername(username));
            }
        }

        private void SendMessageErorrValidation(string message)
        {
            TooltipManager.instance.SetSpeachText(
                inputNickName.gameObject,
                message,
                2.0f,
                TooltipManager.BubbleDir.Up_HorizontalAuto,
                Vector3.up * 50, false
                );
        }

        /// <summary>
        /// Server codes 412 and 413 both show the name-taken message, and any other code shows the
        /// generic save error; each is also logged.
        /// </summary>
        public void ErrorAnalysis(int code, string message)
        {
            switch(code)
            {
                case 412:
                    {
                        localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_NameEngaged");
                        SendMessageErorrValidation(localizationText);
                    }
                    break;

                case 413:
                    {
                        localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_NameEngaged");
                        SendMessageErorrValidation(localizationText);
                    }
                    break;

                default:
                    {
                        localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_WithSave");
                        SendMessageErorrValidation(localizationText);
                    }
                    break; 
            }
            Debug.LogWarning(" error: " + code + " - " + message) ;
        }

        /// <summary>
        /// Counts separators as the number of pieces minus one. "ab cd ef" splits into three pieces
        /// and gives 2, which is over the default maxSpace of 1. An empty string gives one piece
        /// and 0. Consecutive spaces each count, since they produce empty pieces.
        /// </summary>
        private bool CheckSpaceToUserName(string name)
        {
            char[] delimiterChars = { ' ', '\t' };
            string[] test = name.Split(delimiterChars);

            int count = -1;

            foreach (string Str in test)
            {
                count++;
            }

           return count <= maxSpace;
        }

        private IEnumerator WaitForSaveUsername(string username)
        {
            var process = RestClient.Inst.CallSaveName(username);
            while (!process.IsDone) yield return null;

            // Success is judged by whether the profile holds the requested name once the request
            // is done; if it does not, no message is shown here.
            if (username == Profile.Inst.value.UserName.value)
            {
                localizationText = UII2Localize.Inst.GetLocalization("Setting_NameSave");

                TooltipManager.instance.SetSpeachText(
                    inputNickName.gameObject,
                    localizationText,
                    2.0f,
                    TooltipManager.BubbleDir.Up_HorizontalAuto,
                    Vector3.up * 50, false
                    );
            }
        }
        private void ShowTooltipWrongLength()
        {
            localizationText = UII2Localize.Inst.GetLocalization("Setting_Error_Long");

            TooltipManager.instance.SetSpeachText(
            inputNickName.gameObject,
            localizationText,
            2.0f,
            TooltipManager.BubbleDir.Up_HorizontalAuto,
            Vector3.up * 50, false
            );
        }
    }
}
