/*
 * Lazily splits a string into consecutive fixed-length pieces; the last piece may be shorter.
 */
using System.Collections.Generic;
using ALNERA.Services;

namespace ALNERA.Android.Common
{
    public static class StringExtensions
    {
        public static IEnumerable<string> SplitOnLength(this string input, int length)
        {
            var index = 0;
            while (index < input.Length)
            {
                // "abcdefg" with 3 yields "abc" and "def", then index 6 fails this test and yields
                // "g".
                if (index + length < input.Length)
                    yield return input.Substring(index, length);
                else
                    yield return input.Substring(index);

                index += length;
            }
        }
    }
}
