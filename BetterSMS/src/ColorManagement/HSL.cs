using System;

namespace ColorManagement
{
    /// <summary>
    /// HSL class storing Hue-Saturation-Luminance colour model data.
    /// </summary>
    public struct HSL
    {
        #region Public Properties

        /// <summary>
        /// Hue component takes on values ranging from 0 to 360.
        /// </summary>
        public double Hue
        {
            get
            {
                return hue;
            }
            set
            {
                // Out-of-range values are pinned to the nearest bound, not wrapped: 370 becomes
                // 360 and -10 becomes 0.
                hue = (value > 360) ? 360 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Saturation component takes on values ranging from 0 to 1.
        /// </summary>
        public double Saturation
        {
            get
            {
                return saturation;
            }
            set
            {
                saturation = (value > 1) ? 1 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Luminance component takes on values ranging from 0 to 1.
        /// </summary>
        public double Luminance
        {
            get
            {
                return luminance;
            }
            set
            {
                luminance = (value > 1) ? 1 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Perform equality test between two HSL objects.
        /// </summary>
        /// <param name="item1">First item.</param>
        /// <param name="item2">Second item.</param>
        /// <returns>True iff components of the items are equal.</returns>
        public static bool operator ==(HSL item1, HSL item2)
        {
            // Components are compared exactly as doubles, so values that differ only by rounding
            // count as unequal.
            return (
                (item1.Hue == item2.Hue) &&
                (item1.Saturation == item2.Saturation) &&
                (item1.Luminance == item2.Luminance)
                );
        }

        /// <summary>
        /// Perform inequality test between two HSL objects.
        /// </summary>
        /// <param name="item1">First item.</param>
        /// <param name="item2">Second item.</param>
        /// <returns>False iff components of the items are equal.</returns>
        public static bool operator !=(HSL item1, HSL item2)
        {
            return !(
                (item1.Hue == item2.Hue) &&
                (item1.Saturation == item2.Saturation) &&
                (item1.Luminance == item2.Luminance)
                );
        }

        #endregion

        #region Private Variables

        private double hue;
        private double saturation;
        private double luminance;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Create an HSL struct with the specified components.
        /// </summary>
        /// <param name="h">The Hue value in 0-360.</param>
        /// <param name="s">The Saturation value in 0-1.</param>
        /// <param name="l">The Luminance value in 0-1.</param>
        public HSL(double h, double s, double l)
        {
            // Fields are assigned directly because a struct constructor cannot call the property
            // setters until every field is set. This clamping must stay in step with the setters.
            hue = (h > 360) ? 360 : ((h < 0) ? 0 : h);
            saturation = (s > 1) ? 1 : ((s < 0) ? 0 : s);
            luminance = (l > 1) ? 1 : ((l < 0) ? 0 : l);
        }

        #endregion

        /// <summary>
        /// Tests whether two specified objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>
        /// true if obj is equal to the instance 
        /// otherwise, false.
        /// </returns>
        public override bool Equals(Object obj)
        {
            // The type check runs before the cast, so any other type, including a boxed value of
            // another type, returns false instead of throwing.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return this == (HSL)obj;

        }
        /// <summary>
        /// Return hash code for this object.
        /// </summary>
        /// <returns>Hash code for this object.</returns>
        public override int GetHashCode()
        {
            // Values that are equal under == give the same hash, because the hash uses the same
            // three components.
            return Hue.GetHashCode() ^ Saturation.GetHashCode() ^ Luminance.GetHashCode();
        }

        /// <summary>
        /// Gets an empty HSL structure,
        /// </summary>
        public static readonly HSL Empty = new HSL();

    }
}
