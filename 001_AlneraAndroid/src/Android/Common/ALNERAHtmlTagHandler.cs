/*
 * Defines a class whose only member is an empty parameterless constructor, so it holds no state
 * and has no behavior.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using System.Linq.Expressions;

namespace ALNERA.Android.Common
{
    class ALNERAHtmlTagHandler
    {
        public ALNERAHtmlTagHandler()
        {
        }
    }
}
