using System;

namespace RalleLin.UserInterface
{
    /// <summary>
    /// An animated activity indicator image.
    /// </summary>
    class SpinnerImage
    {
        private System.Drawing.Image _image;

        public SpinnerImage()
        {
            _image = null;
        }

        public System.Drawing.Image Image
        {
            get
            {
                //Lazy load the image resource.
                if (_image == null)
                {
                    _image = Resources.activityIndicator;
                }
                return _image;
            }
        }
    }
}
