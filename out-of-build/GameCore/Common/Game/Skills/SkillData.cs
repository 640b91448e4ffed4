/*
 * Holds one skill's settings and turns them into display text. Each level has a parameter line,
 * and GetParamValue pulls the n-th number out of it. The description methods clamp the level and
 * choose how many numbers to insert from the highest placeholder in the template. Each number is
 * scaled by its coefficient, rounded, and the text is passed through
 * GalvaroTextTool.CheckNumericValues.
 */
using UnityEngine;
using System;
using System.Globalization;
using Galvaro.Tools;

namespace GameCore.Common.Game.Skills
{
    public class SkillData {
        public int id;
        public string name;
        public bool isActive;
        public string description_tree;
        public string description_dialog;
        public string description_level;
        public float description_coef_2;
        public float description_coef_3;
        /// <summary>
        /// Only this coefficient defaults to 1. description_coef_2 and description_coef_3 start at
        /// 0, so the second and third numbers show as 0 unless those fields are set.
        /// </summary>
        public float description_coef = 1;
        /// <summary>
        /// Indexed by level minus 1; SkillFactory passes the chosen line to the skill's
        /// constructor.
        /// </summary>
        public string[] parameters = new string[3]; // 1 and 2 and 3 levels
        /// <summary>
        /// Class name, inside the Skills namespace, that SkillFactory instantiates.
        /// </summary>
        public string effectname = String.Empty;
        public SkillData ()
        {
        }

        public string GetNameWithLevel (int level)
        {
            string outName = name;
 
            // Levels of zero or below return the bare name. Levels 1 to 5 get a Roman numeral
            // suffix, so level 3 gives name + "-III", and any level above 5 gets "-X".
            if ( level <= 0 ) {
                return outName;
            }
            switch ( level ) {
            case 1:
            outName = name + "-I";
            break;
			
            case 2:
            outName = name + "-II";
            break;
			
            case 3:
            outName = name + "-III";
            break;
			
            case 4:
            outName = name + "-IV";
            break;
			
            case 5:
            outName = name + "-V";
            break;
			
            default:
            outName = name + "-X";
            break;
			}
 
 
            return outName;
        }


        
        public string GetNameWithLevelAndActiveState (int level)
        {
            // Uppercases the levelled name, then appends an active or passive marker chosen by
            // isActive.
            string outName = GetNameWithLevel(level).ToUpper();
            
            if (isActive) {
                outName += " (акт.)";
            } else {
                outName += " (пас.)";                
            }
            
            return outName;
        }

        public string GetDescriptionForTree (int level)
        {
            // Clamps the level to 1..parameters.Length, so level 0 reads the first line and level
            // 7 with three lines reads the third.
            if ( level < 1 ) {
                level = 1;
            }
            if ( level > parameters.Length ) {
                level = parameters.Length;
            }
			
            level -= 1; // В коде уровень от 0 до 2
			
            string outDescription = string.Empty;
            // The highest placeholder decides how many values are formatted: {2} takes three, {1}
            // takes two, otherwise one. For example, the line "x=12.5" with description_coef 2
            // gives RoundToInt(25) = 25.
            if ( description_tree.IndexOf("{2}") >= 0  ) {
                //combimation of 3 params
                outDescription = string.Format( description_tree, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef), //param1
		                                               Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2), //param2
		                                               Mathf.RoundToInt(GetParamValue(parameters[level], 3) * description_coef_3)  //param3
		                                               );
            } else if ( description_tree.IndexOf("{1}") >= 0  ) {
                //combimation of 2 params
                outDescription = string.Format( description_tree, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef), //param1
		                                               Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2) //param2
                                               );
            } else {
                //single param
                outDescription = string.Format( description_tree, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef));
            }
			
            outDescription = GalvaroTextTool.CheckNumericValues(outDescription);
			
            return outDescription;
        }

        public string GetDescriptionDialog()
        {    
            // Always uses the first parameter line, whatever level the skill has.
            int level = 0;
            string outDescription = description_dialog;
            
            // Unlike the tree and level texts, a template with no placeholder is returned without
            // calling string.Format.
            if ( description_dialog.IndexOf("{2}") >= 0  ) {
                //combimation of 3 params
                outDescription = string.Format( description_dialog, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef), //param1
                                               Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2), //param2
                                               Mathf.RoundToInt(GetParamValue(parameters[level], 3) * description_coef_3)  //param3
                                               );
            } else if ( description_dialog.IndexOf("{1}") >= 0  ) {
                //combimation of 2 params
                outDescription = string.Format( description_dialog, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef), //param1
                                               Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2) //param2
                                               );
            } else if ( description_dialog.IndexOf("{0}") >= 0  ) {
                //single param
                outDescription = string.Format( description_dialog, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef));
            }
            
            return GalvaroTextTool.CheckNumericValues(outDescription);
        }

        public string GetDescriptionForLevel (int level)
        {
            // Same clamping and placeholder rules as GetDescriptionForTree, applied to
            // description_level.
            if ( level < 1 ) {
                level = 1;
            }
            if ( level > parameters.Length ) {
                level = parameters.Length;
            }
			
            level -= 1; // В коде уровень от 0 до 2
			
            string outDescription = string.Empty;
            if ( description_level.IndexOf("{2}") >= 0  ) {
                //combimation of 3 params
                outDescription = string.Format( description_level, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef), //param1
		                                               Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2), //param2
		                                               Mathf.RoundToInt(GetParamValue(parameters[level], 3) * description_coef_3)  //param3
		                                               );
            } else if ( description_level.IndexOf("{1}") >= 0  ) {
                //combimation of 2 params
                outDescription = string.Format( description_level, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef), //param1
		                                               Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2) //param2
                                               );
            } else {
                //single param
                outDescription = string.Format( description_level, Mathf.RoundToInt(GetParamValue(parameters[level], 1) * description_coef));
            }
			
            return GalvaroTextTool.CheckNumericValues(outDescription);
        }

        /// <summary>
        /// Reads the value after the numberOfParam-th "=" in paramLine; a numberOfParam of 1 or
        /// less reads the first one.
        /// </summary>
        public float GetParamValue (string paramLine, int numberOfParam = 1)
        {
            string result = string.Empty;
			
            bool isNegative = false;
			
            int charIndex = 0; // Позиция знака = в строке
			
            //Переключаемся на нужный параметр
            while ( paramLine.IndexOf("=", charIndex) >= 0 ) {
                charIndex = paramLine.IndexOf("=", charIndex);
				
                if ( numberOfParam <= 1  || charIndex < 0) {
                    break;
                }
				
                numberOfParam--;
                charIndex++;
            }
			
            // Collects the run of digits and dots after the "=", skipping "=" and noting any "-"
            // in the run. For example, "a=1.5;b=-2" with numberOfParam 2 gives -2.
            for ( int i = charIndex; i < paramLine.Length; i++ ) {
                if ( paramLine[i] == '=' ) {
                    continue;
                }
				
                if ( paramLine[i] == '-' ) {
                    isNegative = true;
                } else if ( Char.IsDigit(paramLine[i]) || paramLine[i] == '.' ) {
                    result += paramLine[i];
                } else {
                    break;
                }
            }
			
            // If no digits are found, for instance when a letter follows the "=", the result is 0
            // rather than an error.
            if ( string.IsNullOrEmpty(result) ) {
                return 0f;
            }
			
            if ( isNegative ) {
                // The invariant culture makes "." the decimal separator; a run such as "1.2.3"
                // makes float.Parse throw.
                return -1 * float.Parse(result, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            } else {
                return float.Parse(result, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
            }
        }
    }
}
