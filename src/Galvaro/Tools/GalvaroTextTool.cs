/*
 * Appends a Russian unit word to a number that directly precedes an "[m]" or "[m-rp]" tag in text,
 * picking the word form from the number's last digits. CheckNumericValues reads the digits left of
 * each tag, parses them, and swaps the tag for a space plus the chosen word.
 */
namespace Galvaro.Tools
{
	using UnityEngine;

	public class GalvaroTextTool : MonoBehaviour
	{
		public static string CheckNumericValues(string value)
		{
			int countOfWhile = 0;

			string tag = "[m]";
			if (value.IndexOf(tag) > 0)
			{
				if (countOfWhile++ > 10)
				{
					Debug.LogError("WHILE ERROR!");
					return value;
				}
				// Only digits before the tag's first occurrence are read; Replace then rewrites
				// every occurrence of that same digits-plus-tag pair.
				string val = CheckNumericValuesHalper(value, tag);
				// With no digits just before the tag, the text stays as it is, as for a tag at 0.
				if (val.Length > 0)
					value = value.Replace(val + tag, val + " " + NumericValue_Meter(int.Parse(val)));
			}

			tag = "[m-rp]";
			if (value.IndexOf(tag) > 0)
			{
				if (countOfWhile++ > 10)
				{
					Debug.LogError("WHILE ERROR!");
					return value;
				}
				string val = CheckNumericValuesHalper(value, tag);
				if (val.Length > 0)
					value = value.Replace(val + tag, val + " " + NumericValue_MeterRP(int.Parse(val)));
			}
			
			return value;
		}

		static string CheckNumericValuesHalper( string value, string tag)
		{
			string tstr = string.Empty;
			// Walks left from just before the tag, prepending digits until a non-digit or the
			// string start, so "of 25[m]" yields "25".
			for (int i = value.IndexOf(tag) - 1; i >= 0; i--)
			{
				if (char.IsDigit(value[i]))
				{
					tstr = value[i] + tstr;
				}
				else
				{
					break;
				}
			}

			return tstr;
		}

		public static string NumericValue_Meter(int val) 
		{
			return GetNumericValue(val, "метр", "метра", "метров");
		}

		/// <summary>
		/// Here the second and third forms are the same word.
		/// </summary>
		public static string NumericValue_MeterRP(int val)
		{
			return GetNumericValue(val, "метра", "метров", "метров");
		}

		public static string GetNumericValue(int val, string str_1, string str_2, string str_5)
		{
			if ((val % 10 == 0))
			{
				return str_5;
			}

			// Values 11 to 19 modulo 100 take the third form before the last-digit checks, so 112
			// gives str_5 while 21 gives str_1 and 23 gives str_2.
			if ((val % 100 > 10) && (val % 100 < 20))
			{
				return str_5;
			}

			if ((val % 10 == 1))
			{
				return str_1;
			}

			if ((val % 10 > 1) && (val % 10 < 5))
			{
				return str_2;
			}

			return str_5;
		}
	}
}
