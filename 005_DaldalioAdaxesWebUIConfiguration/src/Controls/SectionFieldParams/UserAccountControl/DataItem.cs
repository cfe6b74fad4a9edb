/*
 * Holds one row of the account control bit editor: a flag value, its display text and whether it
 * is checked. Each setter stores the new value and raises PropertyChanged with that property's
 * name, so bound views can refresh. Assigning a value equal to the current one raises nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl
{
    /// <summary>
    /// Implements items of AccountControlBitParamsEditor</summary>
    public sealed class DataItem : INotifyPropertyChanged
    {
        private bool isChecked;

        private string designation;

        private ADS_USER_FLAG_ENUM payload;

        public ADS_USER_FLAG_ENUM Payload
        {
            get
            {
                return this.payload;
            }
            set
            {
                // Returning early on an equal value means no change notification fires.
                if (value == this.payload)
                {
                    return;
                }
                this.payload = value;
                this.OnPropertyChanged("Payload");
            }
        }

        public string Designation
        {
            get
            {
                return this.designation;
            }
            set
            {
                // The string == operator compares by value, so setting equal text raises no event.
                if (value == this.designation)
                {
                    return;
                }
                this.designation = value;
                this.OnPropertyChanged("Designation");
            }
        }

        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                if (value.Equals(this.isChecked))
                {
                    return;
                }
                this.isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
			// The ?. operator skips the call when there are no subscribers.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs (propertyName));
		}
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
