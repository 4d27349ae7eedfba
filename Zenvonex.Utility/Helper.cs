/*
 * Static string and number helpers: two methods replace each of \ / ? * [ ] and comma with a
 * space, one first shortening long text; another maps a zero-based column index to
 * spreadsheet-style letters; and a shared Random gives integers in a range.
 */
using System;
using System.Collections.Generic;

namespace Zenvonex.Utility
{
    public class Helper
    {

        public static string ReplaceUnwantedCharWithShrinkString(string text)
        {
            string strResult = text;

            // Each pass removes 8 characters starting at index 7, keeping the first 7 and the
            // tail, until at most 31 remain; length 40 becomes 32, then 24.
            while (strResult.Length > 31)
            {
                strResult = strResult.Remove(7, 8);
            }

            strResult = strResult.Replace(@"\", " ");
            strResult = strResult.Replace(@"/", " ");
            strResult = strResult.Replace(@"?", " ");
            strResult = strResult.Replace(@"*", " ");
            strResult = strResult.Replace(@"[", " ");
            strResult = strResult.Replace(@"]", " ");
            strResult = strResult.Replace(@",", " ");

            return strResult;
        }

        public static string ReplaceUnwantedChar(string text)
        {
            string strResult = text;

            strResult = strResult.Replace(@"\", " ");
            strResult = strResult.Replace(@"/", " ");
            strResult = strResult.Replace(@"?", " ");
            strResult = strResult.Replace(@"*", " ");
            strResult = strResult.Replace(@"[", " ");
            strResult = strResult.Replace(@"]", " ");
            strResult = strResult.Replace(@",", " ");

            return strResult;
        }

        public static string ExcelColumnLetter(int intCol)
        {
            string strReturn;
            char chFirst, chSecond;

            // Gives at most two letters: 0 gives A, 25 gives Z, and 26 gives AA (first 1+64 is
            // 'A', second 0+65 is 'A').
            int intFirstLetter = (intCol) / 26;
            int intSecondLetter = (intCol) % 26;
            if (intFirstLetter != 0)
            {
                intFirstLetter = intFirstLetter + 64;
            }
            intSecondLetter = intSecondLetter + 65;

            if (intFirstLetter > 64)
            {
                chFirst = (char)intFirstLetter;
            }
            else
            {
                // With no first letter, a space is used, and the Trim below removes it.
                chFirst = ' ';
            }

            chSecond = (char)intSecondLetter;
            strReturn = chFirst.ToString() + chSecond.ToString();

            return strReturn.Trim();
        }


        private static readonly Random random = new Random();

        /// <summary>
        /// Next returns values from min up to, but not including, max.
        /// </summary>
        public static int RandomNumber(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
