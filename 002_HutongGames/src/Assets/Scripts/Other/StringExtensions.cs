/*
 * Pulls every digit character out of the string, in order, and returns each as its own int, so
 * "a12b3" gives {1, 2, 3}, not {12, 3}; a string with no digits gives an empty array.
 */
using System.Linq;

namespace Assets.Scripts.Other
{
    public static class StringExtensions
    {

        public static int[] ParseInts(this string self)
        {
            var extractedDigits = self.Where(char.IsDigit).Select(c => c.ToString()).ToArray();
            var res = new int[extractedDigits.Length];

            for (var i = 0; i < extractedDigits.Length; i++)
            {
                int digit = 0;
                int.TryParse(extractedDigits[i], out digit);

                res[i] = digit;
            }
            return res;
        }
    }
}
