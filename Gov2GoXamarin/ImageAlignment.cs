/*
 * Declares which side an image is aligned to: left or right.
 */
using Xamarin.Forms;

namespace Gov2GoXamarin
{
    public enum ImageAlignment { Left, Right }
}
