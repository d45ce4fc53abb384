/*
 * Button subclass with no behavior of its own, giving a distinct type.
 */
using Xamarin.Forms;

namespace Gov2GoXamarin
{
    /// <summary>
    /// Button     
    /// </summary>
    public class Gov2GoButton : Button
    {
        #region Public Constructors

        public Gov2GoButton()
        {
        }

        #endregion
    }
}
