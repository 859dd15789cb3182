/*
 * Holds one named, unit-tagged numeric value with a display color, raising PropertyChanged with
 * the property's name whenever Value, Color, Name or Unit is assigned so bound views can refresh.
 * Brush is derived from Color on each read.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace RalveZa.UI.UserControls
{
    public class DataSegment : INotifyPropertyChanged
    {

        private string name;
        private double value;
        private string unit;
        private Color color;
        public event PropertyChangedEventHandler PropertyChanged;

        public double Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
                onPropertyChanged(this, "Value");
            }
        }

        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
                onPropertyChanged(this, "Color");
            }
        }

        /// <summary>
        /// Makes a color shifted by up to 100 per channel, with each channel handled independently
        /// by GetNewColorByte.
        /// </summary>
        private Color MakeSecondColor(Color color, uint difference)
        {
            // The cap at 100 keeps the subtraction in GetNewColorByte from going below zero,
            // because it only subtracts when the channel is above 155.
            difference = difference > 100 ? 100 : difference;

            byte r, g, b;
            r = GetNewColorByte(color.R, difference);
            g = GetNewColorByte(color.G, difference);
            b = GetNewColorByte(color.B, difference);
            return Color.FromRgb(r, g, b);
        }

        private byte GetNewColorByte(byte oldByte, uint difference)
        {
            byte output;
            // The value moves up unless that would pass 255, in which case it moves down. For
            // example, 200 with difference 100 gives 300, which is over 255, so the result is 100.
            // A value of 50 gives 150.
            if (oldByte + difference > 255)
            {
                output = (byte)(oldByte - difference);
            }
            else
            {
                output = (byte)(oldByte + difference);
            }
            return output;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                onPropertyChanged(this, "Name");
            }
        }

        public string Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.unit = value;
                onPropertyChanged(this, "Unit");
            }
        }

        /// <summary>
        /// The handler is raised with the given sender. When nothing is subscribed, PropertyChanged
        /// is null and no event is raised.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Each read builds a new SolidColorBrush from the current Color. Values assigned to this
        /// property are accepted and ignored.
        /// </summary>
        public System.Windows.Media.Brush Brush
        {
            get { return new SolidColorBrush(Color); }
            set { }
        }




    }
}
