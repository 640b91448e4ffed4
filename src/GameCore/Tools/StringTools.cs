/*
 * Helpers that turn numbers, durations, colours and dates into display strings, choose plural or
 * verb forms by count, hash text with MD5, split referrer query strings into a dictionary, shorten
 * label text to fit, and build a GameObject's scene path. Most methods depend only on their
 * arguments. The localized duration methods read format templates from UII2Localize.Inst, and
 * CookNumString reads NGUI Localization. CutStringForLabel changes a UILabel while measuring and
 * restores it before returning.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Cryptography;
using GameCore.UI;
using UnityEngine;

namespace GameCore.Tools
{
    public static class StringTools
    {
        /// <summary>
        /// count % 100 keeps the last two digits, and from 20 up only the last digit counts, so 5
        /// to 19 take item_5_20. Examples: 112 becomes 12 and takes item_5_20, 121 becomes 21 then
        /// 1 and takes item_1, 23 becomes 3 and takes item_2_4, and 100 becomes 0 and takes
        /// item_5_20.
        /// </summary>
        public static string GetProperNumeralString(int count, string item_1, string item_2_4, string item_5_20)
        {
            var val = count % 100;
            if (val >= 20)
                val %= 10;
            if (val == 0 || val > 4)
                return item_5_20;
            else if (val == 1)
                return item_1;
            else
                return item_2_4;
        }

        /// <summary>
        /// step is 10 raised to scale for scale of 1 or more. The scaled value is truncated if its
        /// fraction is below 0.5, otherwise bumped by 1 and truncated. Round(1.236f, 2): data is
        /// 123.6 with fraction 0.6, so the result is 124 / 100 = 1.24.
        /// </summary>
        public static float Round(float number, int scale)
        {
            var step = 10;
            for (int i = 1; i < scale; i++)
                step *= 10;
            var data = number * step;
            var res = ((float)((int)(data - (int)data < 0.5f ? data : data + 1))) / ((float)step);
            return res;
        }

        /// <summary>
        /// Each channel becomes two uppercase hex digits in RGB order, and alpha is left out. The
        /// optional square brackets give NGUI's [RRGGBB] colour-tag form. Colour (1, 0.5, 0) gives
        /// "FF7F00".
        /// </summary>
        public static string GetColorHash(Color c, bool isNeedTags)
        {
            var res = string.Empty;

            if (isNeedTags)
                res += "[";

            res += GetValueHash(c.r);
            res += GetValueHash(c.g);
            res += GetValueHash(c.b);

            if (isNeedTags)
                res += "]";

            return res;
        }

        static string GetValueHash(float val)
        {
            // The value is truncated, not rounded: 0.5 * 255 = 127.5 becomes 127, "7F". A single
            // hex digit is padded, so 0.02 gives 5, "05".
            var data = ((int)(val * 255)).ToString("X");
            if (data.Length < 2)
                data = "0" + data;
            return data;
        }
        public static string CalculateMD5Hash(string input)
        {


            // step 1, calculate MD5 hash from input
            MD5 md5 = MD5.Create();
            // Encoding.ASCII replaces characters outside ASCII with '?' before hashing.
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 keeps leading zeros, so each of the 16 bytes yields exactly two characters
                // and the result is always 32 characters long.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static bool HasPlaceholder(string s)
        {
            // Matches a numeric format placeholder such as {0} or {12} anywhere in s.
            return Regex.IsMatch(s, "{\\d+}");
        }

        /// <summary>
        /// Walks from the rightmost character, putting an apostrophe before each completed group of
        /// three. For example, "1234567" becomes "1'234'567" and "123" is unchanged.
        /// </summary>
        public static string AddApostrophe(this string input)
        {
            var res = string.Empty;
            var count = 0;
            for (int i = input.Length - 1; i >= 0; i--)
            {
                // A separator goes before every completed group of three digits.
                if (count > 0 && count % 3 == 0)
                {
                    res = "'" + res;
                }

                res = input[i] + res;

                count++;
            }

            return res;
        }
        /// <summary>
        /// Below one minute the result shows seconds. Otherwise it shows hours and minutes, drops
        /// leftover seconds and omits hours when they are zero. For example, 3725 gives 62 minutes,
        /// then 1 hour 2 minutes, "1ч 2м", while 59 gives "59сек".
        /// </summary>
        public static string SecondsToCooldown(int value)
        {
            if (value <= 0)
            {
                return "0сек";
            }
            var minutes = value / 60;

            int hours = minutes / 60;
            minutes -= hours * 60;

            if (hours > 0 || minutes > 0)
            {
                var res = (hours <= 0 ? string.Empty : string.Format("{0}ч ", hours)) + string.Format("{0}м", minutes);
                return res;
            }
            else
            {
                return string.Format("{0}сек", value);
            }
        }

        public static string SecondsToCooldownLocalize(this int sec)
        {
            // Each template is applied with string.Format, with the count as argument {0}.
            var secStr = UII2Localize.Inst.GetLocalization("TimeUnit_seconds");
            var minStr = UII2Localize.Inst.GetLocalization("TimeUnit_minutes");
            var hourStr = UII2Localize.Inst.GetLocalization("TimeUnit_hour");
            var dayStr = UII2Localize.Inst.GetLocalization("TimeUnit_days");

            if (sec <= 0)
                return string.Format(secStr, 0);

            var minutes = sec / 60;

            var hours = minutes / 60;
            var days = hours / 24;

            hours = hours - (days * 24);

            minutes = minutes - (days * 24) - hours * 60;

            sec = sec - (days * 24) - hours * 60 * 60 - minutes * 60;

            // Each branch shows the largest non-zero unit followed by the next one down. For
            // example, 3725 gives minutes 62, hours 1, then minutes 2 and sec 5, so the hour
            // template with 1 is followed by the minute template with 2.
            if (days > 0)
                return string.Format(dayStr + " ", days) + string.Format(hourStr, hours);
            else if (hours > 0)
                return string.Format(hourStr + " ", hours) + string.Format(minStr, minutes);
            else if (minutes > 0)
                return string.Format(minStr + " ", minutes) + string.Format(secStr, sec);
            else
                return string.Format(secStr, sec);
        }

        public static string ValueToMinLocalize(this int value)
        {
            var minStr = UII2Localize.Inst.GetLocalization("TimeUnit_minutes");
            return string.Format(minStr, value);
        }

        /// <summary>
        /// Formats as hh:mm:ss with two-digit fields. Hours are not folded into days, so 90000
        /// gives "25:00:00". Zero or negative input returns a single space.
        /// </summary>
        public static string SecondsToCooldownExpanded(int value)
        {
            if (value <= 0)
            {
                return " ";
            }
            var minutes = value / 60;
            int hours = minutes / 60;
            var templSeconds = value % 60;
            minutes -= hours * 60;
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, templSeconds);
        }

        public static string SecondsToLongCooldown(int value)
        {
            return SecondsToLongCooldown((double)value);
        }

        /// <summary>
        /// Shows a single unit: whole days from one day up, else total hours rounded up, else total
        /// minutes rounded up. For example, 5400 s has TotalHours 1.5 and gives "2ч", and 90 s has
        /// TotalMinutes 1.5 and gives "2м".
        /// </summary>
        public static string SecondsToLongCooldown(double value)
        {
            TimeSpan t = TimeSpan.FromSeconds(value);
            int days = t.Days;
            int hours = t.Hours;
            int minutes = t.Minutes;

            int totalHours = (int)Mathf.CeilToInt((float)t.TotalHours);
            int totalMinutes = (int)Mathf.CeilToInt((float)t.TotalMinutes);

            if (days >= 1)
            {
                return string.Format("{0}{1}", days, "д");
            }

            if (hours >= 1)
            {
                return string.Format("{0}{1}", totalHours, "ч");
            }
            else
            {
                return string.Format("{0}{1}", totalMinutes, "м");
            }
        }

        /// <summary>
        /// Values below 10000 print as is. Larger values are scaled to thousands or millions with
        /// two decimals, in the current culture's number format, followed by the localized unit
        /// word. For example, 15000 gives "15.00" plus the thousand word, and 25000000 gives
        /// "25.00" plus the million word.
        /// </summary>
        public static string CookNumString(int value)
        {
            if (value < 10000)
                return value.ToString();
            else if (value < 10000000)
                return string.Format("{0:#.00} {1}", value / 1000d, Localization.Get("numeral_thousand"));
            else if (value < 10000000000)
                return string.Format("{0:#.00} {1}", value / 1000000d, Localization.Get("numeral_million"));
            else
                return string.Format("{0:#.00} {1}", value / 1000000000d, Localization.Get("numeral_billion"));
        }

        /// <summary>
        /// Thousands are truncated to whole numbers, so 15999 gives "15К". From a million the value
        /// is first truncated to thousands and then shown in millions with one decimal, so 1234567
        /// becomes 1234, then 1.234, giving "1.2М".
        /// </summary>
        public static string CookNumStringShort(int value)
        {
            if (value < 10000)
                return value.ToString();
            else if (value < 1000000)
                return string.Format("{0}{1}", (int)(value / 1000), "К");
            else
            {
                value = (int)(value / 1000);
                return string.Format("{0:#.0}{1}", value/ 1000d, "М");
            }
        }

        public static string ReplaceBR(string value)
        {
            // Converts the [br] markup token into a real newline for display.
            return value.Replace("[br]", "\n");
        }

        /// <summary>
        /// Any platform other than the iPhone player, including the editor, reports "Android".
        /// </summary>
        public static string GetPlatformName()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return "Android";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "iOS";
            }

            return "Android";
        }

        /// <summary>
        /// Labels that resize freely or by height, or that have zero width, get str back unchanged.
        /// Otherwise the last word is dropped and "..." appended until the text fits the original
        /// width or no space remains. For example, "one two three" becomes "one two...", then
        /// "one...", and then the loop stops.
        /// </summary>
        public static string CutStringForLabel(UILabel label, string str)
        {
            var state = label.overflowMethod;

            if (state != UILabel.Overflow.ResizeFreely && state != UILabel.Overflow.ResizeHeight && label.width > 0)
            {
                var tempText = label.text;
                var tempWidth = label.width;
                var tempHeight = label.height;
                // With ResizeFreely the label's width follows its text, which lets the loop read
                // the rendered width of each candidate string.
                label.overflowMethod = UILabel.Overflow.ResizeFreely;

                label.text = str;
                while (label.width > tempWidth && str.Length > 0)
                {
                    if (str.Contains(" "))
                    {
                        str = str.Substring(0, str.LastIndexOf(' '));
                        str = str + "...";
                        label.text = str;
                    }
                    else
                    {
                        break;
                    }
                }

                // The overflow mode, size and text are restored, so the only lasting effect is the
                // returned string.
                label.overflowMethod = state;
                label.width = tempWidth;
                label.height = tempHeight;
                label.text = tempText;
            }

            return str;
        }

        public static Dictionary<string, string> ParseReferrerString(string url)
        {
            // дано что на часть ссылок приходят пустые значения сразу с ?
            var cutUrl = url;

            // Pieces are not URL-decoded. For example, "?google_id=7&utm_source=ads" yields
            // google_id "7" and source "ads".
            var tempParams = cutUrl.Split('&');

            var res = new Dictionary<string, string>();

            for (int i = 0; i < tempParams.Length; i++)
            {
                // google_id is recognised only at the start of a piece that begins with '?'. A
                // value that itself contains '=' splits into more than two parts and is dropped.
                if (tempParams[i].StartsWith("?google_id"))
                {
                    var tempsub = tempParams[i].Split('=');
                    if (tempsub.Length == 2)
                        res.Add("google_id", tempsub[1]);
                }
                else if (tempParams[i].Contains("utm_source="))
                {
                    // Splitting on the whole key keeps any '=' inside the value. A key that
                    // appears twice makes Dictionary.Add throw ArgumentException.
                    var tempsub = tempParams[i].Split(new string[] {"utm_source="}, StringSplitOptions.None);
                    if (tempsub.Length == 2)
                        res.Add("source", tempsub[1]);
                }
                else if (tempParams[i].Contains("utm_medium="))
                {
                    var tempsub = tempParams[i].Split(new string[] {"utm_medium="}, StringSplitOptions.None);
                    if (tempsub.Length == 2)
                        res.Add("medium", tempsub[1]);
                }
                else if (tempParams[i].Contains("utm_content="))
                {
                    var tempsub = tempParams[i].Split(new string[] {"utm_content="}, StringSplitOptions.None);
                    if (tempsub.Length == 2)
                        res.Add("content", tempsub[1]);
                }
                else if (tempParams[i].Contains("utm_term="))
                {
                    var tempsub = tempParams[i].Split(new string[] {"utm_term="}, StringSplitOptions.None);
                    if (tempsub.Length == 2)
                        res.Add("term", tempsub[1]);
                }
                else if (tempParams[i].Contains("utm_campaign="))
                {
                    var tempsub = tempParams[i].Split(new string[] {"utm_campaign="}, StringSplitOptions.None);
                    if (tempsub.Length == 2)
                        res.Add("campaign", tempsub[1]);
                }
            }

            return res;
        }

        public static string CookDateTimeString(DateTime dt)
        {
            // Builds a yyyy-MM-dd HH:mm:ss string on a 24-hour clock. Month, day, hour, minute and
            // second are padded to two digits, and the year is not padded.
            var result = dt.Year.ToString() + "-" + dt.Month.ToString().PadLeft(2, '0') + "-" +
                         dt.Day.ToString().PadLeft(2, '0');
            result += " " + dt.Hour.ToString().PadLeft(2, '0') + ":" + dt.Minute.ToString().PadLeft(2, '0') + ":" +
                      dt.Second.ToString().PadLeft(2, '0');
            return result;
        }

        /// <summary>
        /// Функция получения склоняемого глагола.
        /// </summary>
        /// <param name="value">Нужное число.</param>
        /// <param name="verb">Массив со склоняемым глаголом.
        /// Структура массива:
        /// ["стало больше",
        /// "стали больше",
        /// "стало больше"];
        /// </param>
        public static string GetNumericVerb(int value, string[] verb)
        {
            // Fewer than three forms yields an empty string instead of an index error.
            if (verb.Length < 3)
            {
                return string.Empty;
            }

            // The last digit decides, and the teens 11 to 19 take verb[2]: 21 takes verb[0], 22
            // verb[1], 0, 20 and 111 verb[2].
            value = value % 100 / 10 == 1 ? 0 : value % 10;

            if (value == 1)
            {
                return verb[0];
            }
            else if (value >= 2 && value <= 4)
            {
                return verb[1];
            }
            return verb[2];
        }

        public static string TwoCharInt(int val)
        {
            // Single digits gain a leading zero, so 7 gives "07", and 10 and above are unchanged.
            if (val < 10)
            {
                return "0" + val.ToString();
            }
            return val.ToString();
        }

        public static string GetNumericSentense(int num, string str_1, string str_2, string str_5)
        {

            // Only 11 to 19 count as teens here, so 111 takes str_1 and 112 takes str_2.
            // GetProperNumeralString looks at the last two digits instead.
            if (num > 10 && num < 20)
            {

                return str_5;
            }

            var ost = num % 10;

            if (ost == 1)
            {

                return str_1;
            }

            if (ost == 2 || ost == 3 || ost == 4)
            {

                return str_2;
            }

            return str_5;
        }

        public static string GetObjectHierarhy(GameObject go)
        {
            // Recurses up the parent chain and joins names with '/' from the root down, for
            // example "Root/Panel/Button". The recursion depth equals the object's depth in the
            // hierarchy.
            if (go.transform.parent != null)
            {
                return string.Format("{0}/{1}", GetObjectHierarhy(go.transform.parent.gameObject), go.name);
            }
            else
            {
                return go.name;
            }
        }
    }
}
