/*
 * Input filter that caps the digits after a decimal separator; returning null accepts the typed
 * text, and an empty string drops it.
 */
using System;
using Android.Text;
using Java.Lang;
using Object = Java.Lang.Object;
using String = Java.Lang.String;

namespace ALNERA.Android.Common
{
    public class DecimalDigitsInputFilter : Object, IInputFilter
    {
        private readonly int DecimalDigits;

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var dotPos = -1;
            var len = dest.Length();
            for (int i = 0;i < len;i++)
            {
                char c = dest.CharAt (i);
				if (c == '.' || c == ',')
				{
					dotPos = i;
					break;
				}
            }
            // With a '.' or ',' already in dest, text containing '.' or equal to ',' is dropped,
            // and edits ending at or before the separator pass. Later edits are refused once
            // DecimalDigits digits follow it: with 2 and dest "12.3", 4-2=2 is not above 2, so a
            // digit is accepted, while on "12.34" 5-2=3 rejects it.
            if (dotPos >= 0)
            {
                if(source.ToString().Contains ("."))
                {
                    return new String("");
                }
                if (source.Equals (new String (".")) || source.Equals (new String (",")))
                {
                    return new String("");
                }
                if (dend <= dotPos)
                {
                    return null;
                }
                if (len - dotPos > DecimalDigits)
                {
                    return new String("");
                }
            }
            if (DecimalDigits == 0 && source.ToString().Contains ("."))
            {
                return new String("");
            }
            return null;
        }

        public DecimalDigitsInputFilter(int decimalDigits)
        {
            DecimalDigits = decimalDigits;
        }
    }
}
