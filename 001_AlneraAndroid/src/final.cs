/*
 * Declares an internal class with only an empty parameterless constructor.
 */
using ALNERA;
using Java.Lang;
using Android.Views;

namespace ALNERA
{
    internal class final 
    {
        public final()
        {
        }
    }
}
