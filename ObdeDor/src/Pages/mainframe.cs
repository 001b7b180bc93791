/*
 * A MiniBlinkPage holding an active index that starts as "1". handleSelect, marked JSFunction,
 * stores its first argument there and ignores the other two.
 */
using DSkin.DirectUI;
using DSkin.DirectUI.MiniblinkPInvoke;
using DSkin.Forms;
using ObdeDor.Properties;
using System.Windows.Forms;

namespace ObdeDor.Pages
{
    public class mainframe : MiniBlinkPage
    {
        string _activeIndex = "1";

        public string activeIndex {            
            get {
                return this._activeIndex;
            }
            set {
                // The setter goes through OnPropertyChanged with the field passed by ref, instead
                // of assigning the field directly.
                this.OnPropertyChanged<string>(value, ref this._activeIndex);
            }
        }


        [JSFunction]
        public void handleSelect(string a, JsValue b, JsValue c)
        {
            activeIndex = a;
        }

    }
}
