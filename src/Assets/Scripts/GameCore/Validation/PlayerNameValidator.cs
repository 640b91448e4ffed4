/*
 * Checks a player name against an ordered chain of rules and stores the localized message of the
 * first rule that fails in the public ErrorMessage field. IsValid clears that field, runs the
 * checks from top to bottom, and returns true only when none of them set it. Callers read
 * ErrorMessage after calling IsValid to learn why a name was rejected.
 */
using GameCore.UI;
using System.Linq;
using System.Text.RegularExpressions;

namespace Assets.Scripts.GameCore.Validation
{
    public class PlayerNameValidator
    {
        public string ErrorMessage;
        Regex allowableChar = new Regex("^[a-zA-Z0-9][a-zA-Z0-9 ]{0,13}[a-zA-Z0-9]$");

        Regex firstAndLastChar = new Regex(@"^(\S[a-zA-Z0-9]*)[a-zA-Z0-9 ]{0,13}([a-zA-Z0-9]*)$");

        public Regex firstChar = new Regex("[a-zA-Z0-9]");

        public Regex otherChar = new Regex("[a-zA-Z0-9 ]");

        public bool IsValid(string playerName)
        {
            ErrorMessage = null;
            // An empty name yields '\0' here, not a space, and skips the next check, so "" falls
            // through to the length rule and gets Setting_Error_Long.
            if (playerName.FirstOrDefault() == ' ') { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_NameNotBeginWithSpace"); }
            else if ((!string.IsNullOrEmpty(playerName)) && !firstChar.IsMatch(playerName.FirstOrDefault().ToString())) { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_CharNotValid"); }
            else if (playerName.Length < 2) { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_Long"); }
            else if (!otherChar.IsMatch(playerName)) { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_CharEnglish"); }
            else if (playerName.LastOrDefault() == ' ') { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_noSpaceOnLastCharName"); }
            else if (!firstAndLastChar.IsMatch(playerName)) { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_noSpaceOnFirstCharName"); }
            else if (!CheckSpaceToPlayerName(playerName)) { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_OneSpace"); }
            else if (!allowableChar.IsMatch(playerName)) { ErrorMessage = UII2Localize.Inst.GetLocalization("Setting_Error_CharError"); }
            return ErrorMessage == null;
        }

        /// <summary>
        /// Splitting on space and tab gives at most two parts for a valid name: "ab cd" gives 2 and
        /// passes, "a b c" gives 3, and "a  b" also gives 3 because of the empty part between the
        /// two spaces.
        /// </summary>
        private bool CheckSpaceToPlayerName(string playerName)
        {
            char[] whitespaces = new char[] { ' ', '\t' };
            return ((playerName.Split(whitespaces).Count() <= 2));
        }
    }
}
