using System;
using System.ComponentModel;
using Telnedex.Units;

namespace Telnedex
{
    /// <summary>
    /// The setters raise PropertyChanged only when the value actually changes, so assigning the
    /// current value notifies no one.
    /// </summary>
    public class SliceHeightItem : ICloneable, INotifyPropertyChanged
    {
        #region ctors

        /// <param name="sliceHeight">slice height, in specified units</param>
        /// <param name="isDefault"></param>
        public SliceHeightItem(float sliceHeight, bool isDefault)
        {
            SliceHeight = sliceHeight;
            IsDefault = isDefault;
        }

        #endregion ctors

        /// <summary>
        /// Gives the bare number in the current culture's format, e.g. "0,25" under a comma-decimal
        /// culture, with no unit.
        /// </summary>
        public override string ToString()
        {
            return SliceHeight.ToString();
        }

        private bool isDefault;
        /// <summary>
        /// whether this size is the 'Default' size to be used in conjunction with supports
        /// if supports are enabled
        /// </summary>
        public bool IsDefault
        {
            get { return this.isDefault; }
            set
            {
                if (value != this.isDefault)
                {
                    this.isDefault = value;
                    RaisePropertyChanged(SliceHeightItem.IsDefaultPropertyName);
                }
            }
        }

        private float sliceHeight;
        /// <summary>
        /// Slice height in the specified units
        /// </summary>
        public float SliceHeight
        {
            get { return this.sliceHeight; }
            set
            {
                if (value != this.sliceHeight)
                {
                    this.sliceHeight = value;
                    RaisePropertyChanged(SliceHeightItem.SliceHeightPropertyName);
                }
            }
        }

        /// <summary>
        /// Changing this only raises the notification; SliceHeight keeps its stored number.
        /// </summary>
        private UnitSystems unitSystem;
        /// <summary>
        /// lets the system know how to AND INSTRUCT display systems
        /// how to hget the value in string form... 
        /// 
        /// Note that this only does DISPLAY - no conversion! User entering 1.1 
        /// in mm is interpreted as 1.1, but if you then change the units
        /// from mm to in, it will be interpreted as 1.1 inches!
        /// </summary>
        public UnitSystems UnitSystem
        {
            get
            {
                return this.unitSystem;
            }

            set
            {
                if (value != this.unitSystem)
                {
                    this.unitSystem = value;
                    RaisePropertyChanged(SliceHeightItem.UnitSystemPropertyName);
                }
            }
        }

        #region ICloneable

        /// <summary>
        /// A shallow copy that also copies the PropertyChanged delegate, so the clone notifies the
        /// original's subscribers until they are removed.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion ICloneable

        #region INotifyPropertyChanged

        protected void RaisePropertyChanged(string propName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers the event is null, and calling it would throw.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }

        #endregion INotifyPropertyChanged

        #region statics

        private const string IsDefaultPropertyName = "IsDefault";
        private const string SliceHeightPropertyName = "SliceHeight";
        private const string UnitSystemPropertyName = "UnitSystem";

        #endregion statics
    }
}
