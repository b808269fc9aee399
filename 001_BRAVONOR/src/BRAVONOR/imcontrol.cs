/*
 * Adds image state to a web page class: a public image reference plus a private width and height,
 * both starting at zero.
 */
using InstantMessager.Core;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace BRAVONOR
{
    public partial class imcontrol : Page
    {
        /// <summary>
        /// Starts as null, so code that reads it must check for null before drawing or measuring.
        /// </summary>
        public Image ResourceImage = null;
        private int ImageWidth = 0;
        private int ImageHeight = 0;
    }
}
