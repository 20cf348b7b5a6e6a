namespace ColorManagement
{
	/// <summary>
	/// Each channel is clamped to 0..255 on every write, e.g. 300 is stored as 255 and -5 as 0.
	/// </summary>
	public struct RGB
	{
        public static readonly RGB Empty = new RGB();
		private int red;
		private int green;
		private int blue;
		
        public int Red 
        { 
			get { return red; } 
			set { red = (value > 255)?255:((value<0)?0:value); }
		}
        public int Green 
        { 
			get { return green; } 
			set { green = (value > 255)?255:((value<0)?0:value); }
		}
        public int Blue  
        { 
			get { return blue; } 
			set { blue = (value > 255)?255:((value<0)?0:value); }
		}

        public RGB(int R, int G, int B)
        {
		red   = (R > 255)?255:((R<0)?0:R);
		green = (G > 255)?255:((G<0)?0:G);
		blue  = (B > 255)?255:((B<0)?0:B);
        } 

        public static bool operator == (RGB item1, RGB item2)
        {
            return item1.Red==item2.Red&&item1.Green==item2.Green&&item1.Blue==item2.Blue;
        }
        public static bool operator != (RGB item1, RGB item2)
        {
            return item1.Red!=item2.Red||item1.Green!=item2.Green||item1.Blue!=item2.Blue;
        }
        
        public override bool Equals(object obj)
		{
			// Two object instances are equal if they represent the same
			// value.

			// If the object being compared is null, then they are not equal
			if ( ( obj == null ) || ! this.GetType().Equals(obj.GetType()) )
				return false;

			RGB color = (RGB)obj;
	
			// Now compare the two color objects.  If the values are the
			// same, then return true, otherwise return false.
			if ( ( color != this ) ) 
				return false;
			return true;
		}

        /// <summary>
        /// XOR of the channels means permutations collide, e.g. (1,2,3) and (3,2,1) give the same
        /// hash; equality still compares all three channels.
        /// </summary>
        public override int GetHashCode()
		{
			int hashcode = this.Red.GetHashCode();
			hashcode ^= this.Green.GetHashCode();
			hashcode ^= this.Blue.GetHashCode();
			return hashcode;
		}
	}
}
