/*
 * Holds the application's color palette as static Color fields and tells subscribers when the
 * palette changes. The colors come from one of two built-in schemes, derived from the system
 * highlight color and a base hue option, or from an XML file. XML serialization goes through an
 * instance whose string properties read and write the static fields as #rrggbb text. Saving
 * therefore serializes a fresh instance, and loading deserializes one and discards it, because its
 * setters have already updated the statics. Refresh picks the source from
 * GlobalOptions.colorScheme; the static constructor runs it once, and RefreshAndNotify reruns it
 * and then raises colorChangeEvent.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using ColorManagement;

namespace BetterSMS
{
	/// <summary>
	/// Only schemeName and the public string properties below take part in the XML document; the
	/// static colors themselves are marked to be ignored.
	/// </summary>
	[XmlRootAttribute("SahColorScheme", Namespace="http://www.sms-tools.example", IsNullable=false)]
	public class SahColorScheme
	{
		/// <summary>
		/// The only per-instance state; it is written as an attribute, but nothing here reads it
		/// back into the palette.
		/// </summary>
		[XmlAttribute]
		public string schemeName = "Color Scheme";

		/// <summary>
		/// Each static color is shared by the whole application and is reached from XML only
		/// through the matching string property further down.
		/// </summary>
		[XmlIgnore]
		public static Color contactStartGrad;
		[XmlIgnore]
		public static Color contactEndGrad;
		[XmlIgnore]
		public static Color contactTopGrad;
		[XmlIgnore]
		public static Color contactBottomGrad;
		[XmlIgnore]
		public static Color contactSeperator;
		[XmlIgnore]
		public static Color matchBlock;
		[XmlIgnore]
		public static Color rightGenGrad;
		[XmlIgnore]
		public static Color leftGenGrad;
		[XmlIgnore]
		public static Color contactNameText;
		[XmlIgnore]
		public static Color contactBarInBkg;
		[XmlIgnore]
		public static Color contactBarInText;
		[XmlIgnore]
		public static Color contactBarOutBkg;
		[XmlIgnore]
		public static Color contactBarOutText;
		[XmlIgnore]
		public static Color contactBarInBkgGrayed;
		[XmlIgnore]
		public static Color contactBarOutBkgGrayed;
		[XmlIgnore]
		public static Color sortBarGrad1;
		[XmlIgnore]
		public static Color sortBarGrad2;
		[XmlIgnore]
		public static Color sortBarGrad3;
		[XmlIgnore]
		public static Color conversBackground;
		[XmlIgnore]
		public static Color itemInTimeText;
		[XmlIgnore]
		public static Color itemInLink;
		[XmlIgnore]
		public static Color itemInText;
		[XmlIgnore]
		public static Color itemInBkg;
		[XmlIgnore]
		public static Color itemOutTimeText;
		[XmlIgnore]
		public static Color itemOutLink;
		[XmlIgnore]
		public static Color itemOutText;
		[XmlIgnore]
		public static Color itemOutBkg;
		[XmlIgnore]
		public static Color itemDraftBkgTop;
		[XmlIgnore]
		public static Color itemDraftBkgBot;
		[XmlIgnore]
		public static Color itemDraftText;
		[XmlIgnore]
		public static Color itemCallText;
		[XmlIgnore]
		public static Color itemSelector;
		[XmlIgnore]
		public static Color itemInterDayBkg;
		[XmlIgnore]
		public static Color itemInterDayText;
		[XmlIgnore]
		public static Color replyBarBkg;
		[XmlIgnore]
		public static Color replyBarBkgHigh;
		[XmlIgnore]
		public static Color replyBarText;
		[XmlIgnore]
		public static Color replyBarTextHigh;
		[XmlIgnore]
		public static Color editorBkg;
		[XmlIgnore]
		public static Color editorText;
		[XmlIgnore]
		public static Color editorStatusBkg;
		[XmlIgnore]
		public static Color editorStatusText;
		/// <summary>
		/// Both built-in schemes set this to whether the system highlight color has zero
		/// saturation, which makes several derived colors gray; it has no property, so XML neither
		/// saves nor loads it.
		/// </summary>
		[XmlIgnore]
		public static bool blackAndWhite;
		
        /// <summary>
        /// Multicast delegate behind colorChangeEvent; null while nobody is subscribed.
        /// </summary>
        private static ColorChangeHandler colorChangeHandlers = null;
		/// <summary>
		/// buttonInactTop, buttonInactBottom and contactExtNameText have no string property, so
		/// only SetDefaultBlack and SetDefaultWhite set them, and they never go to or come from a
		/// file.
		/// </summary>
		[XmlIgnore]
		public static Color buttonInactTop;
		[XmlIgnore]
		public static Color buttonInactBottom;
		[XmlIgnore]
		public static Color contactExtNameText;

        /// <summary>
        /// Custom accessors run subscribe and unsubscribe under MethodImplOptions.Synchronized,
        /// which for static accessors locks on the type, so concurrent += and -= do not lose a
        /// handler.
        /// </summary>
        public static event ColorChangeHandler colorChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {colorChangeHandlers += value;}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {colorChangeHandlers -= value;}
        }
		
		/// <summary>
		/// Each property exposes one static color to XmlSerializer: the getter formats it as
		/// #rrggbb and the setter parses the text into the static field by reference, so
		/// deserializing any instance changes the live palette.
		/// </summary>
		public string ContactStartGrad
		{
			get	{	return StringFromColor(contactStartGrad);	}
			set { ColorFromString(value, ref contactStartGrad); }
		}
		public string ContactEndGrad
		{
			get	{	return StringFromColor(contactEndGrad);	}
			set { ColorFromString(value, ref contactEndGrad); }
		}
		public string ContactTopGrad
		{
			get	{	return StringFromColor(contactTopGrad); }
			set { ColorFromString(value, ref contactTopGrad); }
		}
		public string ContactBottomGrad
		{
			get	{	return StringFromColor(contactBottomGrad); }
			set { ColorFromString(value, ref contactBottomGrad); }
		}
		public string ContactSeperator
		{
			get	{	return StringFromColor(contactSeperator);	}
			set { ColorFromString(value, ref contactSeperator); }
		}
		public string MatchBlock
		{
			get	{	return StringFromColor(matchBlock);	}
			set { ColorFromString(value, ref matchBlock); }
		}
		public string RightGenGrad
		{
			get	{	return StringFromColor(rightGenGrad); }
			set { ColorFromString(value, ref rightGenGrad); }
		}
		public string LeftGenGrad
		{
			get	{	return StringFromColor(leftGenGrad); }
			set { ColorFromString(value, ref leftGenGrad); }
		}
		public string ContactNameText
		{
			get	{	return StringFromColor(contactNameText); }
			set { ColorFromString(value, ref contactNameText); }
		}
		public string ContactBarInBkg
		{
			get	{	return StringFromColor(contactBarInBkg); }
			set { ColorFromString(value, ref contactBarInBkg); }
		}
		public string ContactBarInText
		{
			get	{	return StringFromColor(contactBarInText); }
			set { ColorFromString(value, ref contactBarInText); }
		}
		public string ContactBarOutBkg
		{
			get	{	return StringFromColor(contactBarOutBkg); }
			set { ColorFromString(value, ref contactBarOutBkg); }
		}
		public string ContactBarOutText
		{
			get	{	return StringFromColor(contactBarOutText); }
			set { ColorFromString(value, ref contactBarOutText); }
		}
		public string ContactBarInBkgGrayed
		{
			get	{	return StringFromColor(contactBarInBkgGrayed); }
			set { ColorFromString(value, ref contactBarInBkgGrayed); }
		}
		public string ContactBarOutBkgGrayed
		{
			get	{	return StringFromColor(contactBarOutBkgGrayed); }
			set { ColorFromString(value, ref contactBarOutBkgGrayed); }
		}
		public string SortBarGrad1
		{
			get	{	return StringFromColor(sortBarGrad1); }
			set { ColorFromString(value, ref sortBarGrad1); }
		}
		public string SortBarGrad2
		{
			get	{	return StringFromColor(sortBarGrad2); }
			set { ColorFromString(value, ref sortBarGrad2); }
		}
		public string SortBarGrad3
		{
			get	{	return StringFromColor(sortBarGrad3); }
			set { ColorFromString(value, ref sortBarGrad3); }
		}
		public string ConversBackground
		{
			get	{	return StringFromColor(conversBackground); }
			set { ColorFromString(value, ref conversBackground); }
		}
		public string ItemInTimeText
		{
			get	{	return StringFromColor(itemInTimeText); }
			set { ColorFromString(value, ref itemInTimeText); }
		}
		public string ItemInLink
		{
			get	{	return StringFromColor(itemInLink); }
			set { ColorFromString(value, ref itemInLink); }
		}
		public string ItemInText
		{
			get	{	return StringFromColor(itemInText); }
			set { ColorFromString(value, ref itemInText); }
		}
		public string ItemInBkg
		{
			get	{	return StringFromColor(itemInBkg); }
			set { ColorFromString(value, ref itemInBkg); }
		}
		public string ItemOutTimeText
		{
			get	{	return StringFromColor(itemOutTimeText); }
			set { ColorFromString(value, ref itemOutTimeText); }
		}
		public string ItemOutLink
		{
			get	{	return StringFromColor(itemOutLink); }
			set { ColorFromString(value, ref itemOutLink); }
		}
		public string ItemOutText
		{
			get	{	return StringFromColor(itemOutText); }
			set { ColorFromString(value, ref itemOutText); }
		}
		public string ItemOutBkg
		{
			get	{	return StringFromColor(itemOutBkg); }
			set { ColorFromString(value, ref itemOutBkg); }
		}
		public string ItemDraftBkgTop
		{
			get	{	return StringFromColor(itemDraftBkgTop); }
			set { ColorFromString(value, ref itemDraftBkgTop); }
		}
		public string ItemDraftBkgBot
		{
			get	{	return StringFromColor(itemDraftBkgBot); }
			set { ColorFromString(value, ref itemDraftBkgBot); }
		}
		public string ItemDraftText
		{
			get	{	return StringFromColor(itemDraftText); }
			set { ColorFromString(value, ref itemDraftText); }
		}
		public string ItemCallText
		{
			get	{	return StringFromColor(itemCallText); }
			set { ColorFromString(value, ref itemCallText); }
		}
		public string ItemSelector
		{
			get	{	return StringFromColor(itemSelector); }
			set { ColorFromString(value, ref itemSelector); }
		}
		/// <summary>
		/// Maps to itemInterDayBkg, not to a field with the property's own name.
		/// </summary>
		public string ItemInterDay
		{
			get	{	return StringFromColor(itemInterDayBkg); }
			set { ColorFromString(value, ref itemInterDayBkg); }
		}
		public string ItemInterDayText
		{
			get	{	return StringFromColor(itemInterDayText); }
			set { ColorFromString(value, ref itemInterDayText); }
		}
		public string ReplyBarBkg
		{
			get	{	return StringFromColor(replyBarBkg); }
			set { ColorFromString(value, ref replyBarBkg); }
		}
		public string ReplyBarBkgHigh
		{
			get	{	return StringFromColor(replyBarBkgHigh); }
			set { ColorFromString(value, ref replyBarBkgHigh); }
		}
		public string ReplyBarText
		{
			get	{	return StringFromColor(replyBarText); }
			set { ColorFromString(value, ref replyBarText); }
		}
		public string ReplyBarTextHigh
		{
			get	{	return StringFromColor(replyBarTextHigh); }
			set { ColorFromString(value, ref replyBarTextHigh); }
		}
		public string EditorBkg
		{
			get	{	return StringFromColor(editorBkg); }
			set { ColorFromString(value, ref editorBkg); }
		}
		public string EditorText
		{
			get	{	return StringFromColor(editorText); }
			set { ColorFromString(value, ref editorText); }
		}
		public string EditorStatusBkg
		{
			get	{	return StringFromColor(editorStatusBkg); }
			set { ColorFromString(value, ref editorStatusBkg); }
		}
		public string EditorStatusText
		{
			get	{	return StringFromColor(editorStatusText); }
			set { ColorFromString(value, ref editorStatusText); }
		}
		
		/// <summary>
		/// Reloads the palette first and only then invokes the handlers, so subscribers read the
		/// new colors; Refresh alone, as the static constructor uses it, notifies no one.
		/// </summary>
		public static void RefreshAndNotify()
		{
			Refresh();
			if (colorChangeHandlers != null)
				colorChangeHandlers();
		}
		
		private static void Refresh()
		{
			// An empty option is written back as default_black, so the stored option itself
			// changes, not just the palette.
			if ((string)GlobalOptions.colorScheme == "")
				GlobalOptions.colorScheme.Value = "default_black";
			// Selection order is the two built-in names first, then an existing file whose path
			// ends in col3.xml; any other value falls back to the dark scheme. For example,
			// "default_white" picks SetDefaultWhite, while a value ending in col3.xml whose file
			// does not exist gives SetDefaultBlack.
			if  (((string)GlobalOptions.colorScheme) == "default_black")
				SetDefaultBlack();
			else if  (((string)GlobalOptions.colorScheme) == "default_white")
				SetDefaultWhite();
			else if (((string)GlobalOptions.colorScheme).EndsWith("col3.xml") && File.Exists((string)GlobalOptions.colorScheme))
			{
				// Load may already have set some colors before it failed; SetDefaultBlack then
				// overwrites every color with the dark palette.
				if( ! Load((string)GlobalOptions.colorScheme))
					SetDefaultBlack();
			}
			else
				SetDefaultBlack();
		}
		
		/// <summary>
		/// Public parameterless constructor that XmlSerializer needs; it sets no colors, since
		/// those live in static fields.
		/// </summary>
		public SahColorScheme()
		{ }
		
		/// <summary>
		/// Runs Refresh the first time the type is used, so GlobalOptions.colorScheme and
		/// GlobalOptions.baseHue must be readable by then.
		/// </summary>
		static SahColorScheme()
		{
			Refresh();
		}
		
		/// <summary>
		/// Dark scheme. Hues come from the system highlight color (normalHue) or the base hue
		/// option (themeHue), and lightness values are fixed. Saturation is the highlight's own, a
		/// fixed value, or zero when blackAndWhite is set.
		/// </summary>
		private static void SetDefaultBlack()
		{
			double themeHue;
			// The flag returned here is overwritten a few lines below, so only themeHue is used
			// from this call.
			ColorSpace.WMBaseHueToHue(GlobalOptions.baseHue, out themeHue, out blackAndWhite);
			double normalHue, saturation;

			HSL HighlightColor = ColorSpace.ColorToHSL(SystemColors.Highlight);
			saturation = HighlightColor.Saturation;
			normalHue = HighlightColor.Hue;

			// Worked case: a gray highlight color has saturation 0, so blackAndWhite becomes true
			// and the sort bar, the incoming bubble and the day-separator text all get saturation
			// 0.
			blackAndWhite = HighlightColor.Saturation == 0;
			
			rightGenGrad = Color.Black;
			leftGenGrad = ColorSpace.HSLtoColor(new HSL(themeHue, 0, 0.15));
			// Color is a struct, so these copies take the value at this point; leftGenGrad,
			// contactStartGrad and contactEndGrad must be set before they are copied.
			contactSeperator = leftGenGrad;
			contactStartGrad = ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.35));
			contactEndGrad = ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.15));
			contactTopGrad = contactStartGrad;
			contactBottomGrad = contactEndGrad;
			matchBlock = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.71));
			
			contactNameText = Color.White;
			contactExtNameText = contactNameText;
			
			buttonInactTop = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.35));
			buttonInactBottom = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.15));
			
			// A gray highlight gives no hue to build from, so the contact bars use fixed RGB
			// colors instead of HSL ones.
			if(saturation == 0)
			{
				contactBarInBkg = Color.FromArgb(255, Color.FromArgb(13241356));
				contactBarOutBkg = Color.FromArgb(255, Color.FromArgb(2199366));
				contactBarInText = Color.White;
				contactBarOutText = Color.White;
				contactBarOutBkgGrayed = Color.FromArgb(186, 207, 192);
				contactBarInBkgGrayed = Color.FromArgb(209, 197, 197);
			}
			else
			{
				contactBarInBkg = ColorSpace.HSLtoColor(new HSL(normalHue, 1, 0.40));
				contactBarInText = Color.White;
				contactBarInBkgGrayed = ColorSpace.HSLtoColor(new HSL(normalHue, 0.35, 0.22));
				contactBarOutBkg = ColorSpace.HSLtoColor(new HSL(normalHue, 0.1, 0.34));
				contactBarOutText = Color.White;
				contactBarOutBkgGrayed = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.18));
			}
			
			sortBarGrad1 = ColorSpace.HSLtoColor(new HSL(themeHue, blackAndWhite? 0:0.79, 0.16));
			sortBarGrad2 = ColorSpace.HSLtoColor(new HSL(themeHue, blackAndWhite? 0:0.78, 0.36));
			sortBarGrad3 = ColorSpace.HSLtoColor(new HSL(themeHue, blackAndWhite? 0:0.78, 0.16));
			// Keeps the conversation background dark by replacing a bright system WindowFrame
			// color with black.
			if(ColorSpace.IsColorBright(SystemColors.WindowFrame))
				conversBackground = Color.Black;
			else
				conversBackground = System.Drawing.SystemColors.WindowFrame;

			itemOutTimeText = Color.FromArgb(110, 110, 110);
			itemOutText = Color.Black;
			// Outgoing links are plain blue when the highlight is gray and otherwise use the
			// highlight hue and saturation at lightness 0.4; incoming links below follow the same
			// rule at lightness 0.90.
			itemOutLink = (saturation == 0 ? Color.Blue  : ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.4)));
			itemOutBkg = Color.FromArgb(215, 215, 215);
			
			itemInTimeText = Color.FromArgb(170, 170, 170);
			itemInText = Color.White;
			itemInLink = (saturation == 0 ? Color.LightBlue  : ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.90)));
			itemInBkg = ColorSpace.HSLtoColor(new HSL(normalHue, blackAndWhite? 0:0.67, 0.32));
			
			itemDraftText = Color.FromArgb(30, 30, 30);
			itemDraftBkgTop = Color.FromArgb(250, 254, 208);
			itemDraftBkgBot = Color.FromArgb(235, 242, 156);
			
			itemCallText = Color.FromArgb(170, 170, 170);
			itemSelector = Color.White;
			
			itemInterDayBkg = Color.White;
			itemInterDayText = ColorSpace.HSLtoColor(new HSL(normalHue, blackAndWhite? 0:0.67, 0.35));
			
			// Both reply bar backgrounds follow conversBackground, so they must be assigned after
			// it.
			replyBarBkg = conversBackground;
			replyBarBkgHigh = conversBackground;
			
			replyBarText = itemInterDayText;
			// The highlighted reply text is derived from replyBarText through ChangeBrightness
			// with 20, so replyBarText must already hold its final value.
			replyBarTextHigh = ColorSpace.ChangeBrightness(replyBarText, 20);
			
			editorBkg = Color.FromArgb(235, 235, 235);
			editorText = Color.Black;
			editorStatusBkg = editorBkg;
			editorStatusText = ColorSpace.HSLtoColor(new HSL(themeHue, 0, 0.38));
		}

		/// <summary>
		/// Light scheme with the same inputs and structure as SetDefaultBlack. It differs in white
		/// list and conversation backgrounds, black contact names, lighter inactive buttons and
		/// grayed bars, and a black reply bar.
		/// </summary>
		private static void SetDefaultWhite()
		{
			double themeHue;
			ColorSpace.WMBaseHueToHue(GlobalOptions.baseHue, out themeHue, out blackAndWhite);
			double normalHue, saturation;
			
			HSL HighlightColor = ColorSpace.ColorToHSL(SystemColors.Highlight);
			saturation = HighlightColor.Saturation;
			normalHue = HighlightColor.Hue;
			
			blackAndWhite = HighlightColor.Saturation == 0;
			
			rightGenGrad = ColorSpace.HSLtoColor(new HSL(themeHue, 0, 0.85));
			leftGenGrad = Color.White;
			contactSeperator = leftGenGrad;
			contactStartGrad = ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.35));
			contactEndGrad = ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.15));
			contactTopGrad = contactStartGrad;
			contactBottomGrad = contactEndGrad;
			matchBlock = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.7));
			
			contactNameText = Color.Black;
			// The extended name text stays white here, unlike the main name text, which turns
			// black.
			contactExtNameText = Color.White;
			
			buttonInactTop = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.85));
			buttonInactBottom = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.6));
			
			if(saturation == 0)
			{
				contactBarInBkg = Color.FromArgb(255, Color.FromArgb(13241356));
				contactBarOutBkg = Color.FromArgb(255, Color.FromArgb(2199366));
				contactBarInText = Color.White;
				contactBarOutText = Color.White;
				contactBarOutBkgGrayed = Color.FromArgb(186, 207, 192);
				contactBarInBkgGrayed = Color.FromArgb(209, 197, 197);
			}
			else
			{
				contactBarInBkg = ColorSpace.HSLtoColor(new HSL(normalHue, 1, 0.4));
				contactBarInText = Color.White;
				contactBarInBkgGrayed = ColorSpace.HSLtoColor(new HSL(normalHue, 0.12, 0.8));
				contactBarOutBkg = ColorSpace.HSLtoColor(new HSL(normalHue, 0.1, 0.34));
				contactBarOutBkgGrayed = ColorSpace.HSLtoColor(new HSL(normalHue, 0, 0.8));
				contactBarOutText = Color.White;
			}
			
			sortBarGrad1 = ColorSpace.HSLtoColor(new HSL(themeHue, blackAndWhite? 0:0.79, 0.16));
			sortBarGrad2 = ColorSpace.HSLtoColor(new HSL(themeHue, blackAndWhite? 0:0.78, 0.36));
			// The third sort bar stop reuses the first; the dark scheme computes it separately
			// instead.
			sortBarGrad3 = sortBarGrad1;
			conversBackground = Color.White;
			
			itemOutLink =  (saturation == 0 ? Color.Blue : ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.4)));
			itemOutTimeText = Color.FromArgb(110, 110, 110);
			itemOutText = Color.Black;
			itemOutBkg = Color.FromArgb(215, 215, 215);
			
			itemInLink =(saturation == 0 ? Color.LightBlue : ColorSpace.HSLtoColor(new HSL(normalHue, saturation, 0.6)));
			itemInTimeText = Color.FromArgb(170, 170, 170);
			itemInText = Color.White;
			itemInBkg = ColorSpace.HSLtoColor(new HSL(normalHue, blackAndWhite? 0:0.67, 0.32));
			
			itemDraftText = Color.Black;
			itemDraftBkgTop = Color.FromArgb(250, 254, 208);
			itemDraftBkgBot = Color.FromArgb(235, 242, 156);
			itemCallText = Color.FromArgb(128, 128, 128);
			
			itemSelector = Color.Black;
			
			// The day separator takes the system WindowFrame color unchanged, and its text reuses
			// the incoming bubble color, so itemInBkg must be set before this point.
			itemInterDayBkg = SystemColors.WindowFrame;
			itemInterDayText = itemInBkg;

			replyBarBkg = Color.Black;
			replyBarBkgHigh = replyBarBkg;

			// Reply text is itemInterDayText adjusted by -10 and +10 through ChangeBrightness,
			// giving normal and highlighted variants around the same base.
			replyBarText = ColorSpace.ChangeBrightness(itemInterDayText, -10);
			replyBarTextHigh = ColorSpace.ChangeBrightness(itemInterDayText, 10);

			editorBkg = Color.FromArgb(235, 235, 235);
			editorText = Color.Black;
			editorStatusBkg = editorBkg;
			editorStatusText = ColorSpace.HSLtoColor(new HSL(themeHue, 0, 0.38));
		}

		/// <summary>
		/// Accepts only "#" followed by six hex digits, or the word "default", which leaves the
		/// current color untouched. Any other text throws FormatException, which during Load ends
		/// deserialization and is reported there.
		/// </summary>
		private void ColorFromString(string str, ref Color color)
		{
			// 4278190080 -> FF000000
			if(str.Length == 7 && str[0] == '#')
			{
				// Example: "#1A2B3C" parses to 0x1A2B3C, and adding the constant sets the alpha
				// byte, giving 0xFF1A2B3C, a fully opaque color; a non-hex digit makes Parse
				// throw.
				UInt32 colorInt= UInt32.Parse(str.Substring(1), System.Globalization.NumberStyles.AllowHexSpecifier);
				colorInt = colorInt + 4278190080;
				color = Color.FromArgb((int)colorInt);
			}
			else if (str != "default")
				throw new FormatException("Color format error: "+str);
		}
		
		/// <summary>
		/// Writes lowercase #rrggbb and drops alpha, which matches ColorFromString reading it back
		/// with alpha forced opaque; for example, Color.Red becomes "#ff0000".
		/// </summary>
		private string StringFromColor(Color value)
		{
			return "#"+value.R.ToString ("x2")+value.G.ToString ("x2")+value.B.ToString ("x2");
		}
		
		/// <summary>
		/// Built-in schemes are never written; any other scheme name is saved under the application
		/// folder. Example: colorScheme "mine" writes "&lt;app path&gt;\mine col3.xml".
		/// </summary>
		public static void SaveColorSchema()
		{
			if ((string)GlobalOptions.colorScheme != "default_black"
			    && (string)GlobalOptions.colorScheme != "default_white")
			{
				String Name = Utils.GetAppPath()
					+@"\"+(string)GlobalOptions.colorScheme+@" col3.xml";
				Save(Name);
			}
		}
		
		private static void Save(string filename)
		{
			// A fresh instance is enough, because its property getters read the current static
			// colors.
			SahColorScheme scheme = new SahColorScheme();
			
			XmlSerializer serializer = new XmlSerializer(typeof(SahColorScheme));

			TextWriter textWriter = null;
			try
			{
				// StreamWriter creates or overwrites the file. Any failure here or in Serialize is
				// shown to the user and not rethrown, so the caller cannot tell that saving
				// failed.
				textWriter = new StreamWriter(filename);
				serializer.Serialize(textWriter, scheme);
			}
			catch(Exception e)
			{
				MessageBox.Show("Unable to save colors. "+e.Message, "SAH",
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
			finally
			{
				if (textWriter != null)
				{
					textWriter.Close();
				}
			}
		}
		
		/// <summary>
		/// Returns false only when opening or deserializing throws. Unknown XML content raises the
		/// handlers below, which show a message but leave the result true.
		/// </summary>
		private static bool Load(string filename)
		{
			bool result = true;
			XmlSerializer serializer = new XmlSerializer(typeof(SahColorScheme));
			
			// events
			serializer.UnknownNode += new
				XmlNodeEventHandler (serializer_UnknownNode);
			serializer.UnknownAttribute += new
				XmlAttributeEventHandler (serializer_UnknownAttribute);
			serializer.UnknownElement += new
				XmlElementEventHandler (serializer_UnknownElement);
			
			FileStream fileStream = null;
			try
			{
				// FileMode.Open needs an existing file; Refresh checks that before it calls Load.
				fileStream = new FileStream(filename, FileMode.Open);
				// The returned object is discarded; the colors change as a side effect of its
				// property setters.
				serializer.Deserialize(fileStream);
			}
			catch(Exception e)
			{
				// A bad color string in the file surfaces here, wrapped by XmlSerializer, and sets
				// the result to false, so Refresh falls back to the dark scheme.
				MessageBox.Show("Unable to read colors. "+e.Message, "SAH",
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				result = false;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			return result;
		}
		
		// errors
		private static void serializer_UnknownElement(object sender, XmlElementEventArgs e)
		{
			// Reports the element with its line number; deserialization continues after the
			// message is dismissed.
			string message = "Unable to read colors: unknown element: "+e.Element.ToString()
				+ " at line " + e.LineNumber;
			MessageBox.Show(message, "SAH",
			                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}
		private static void serializer_UnknownNode (object sender, XmlNodeEventArgs e)
		{
			// XML comments in a scheme file are skipped silently; every other unknown node gets
			// its own message box.
			if(e.NodeType != XmlNodeType.Comment)
			{
				string message = "Unable to read colors: unknown node: "
					+ e.Name + "\t" + e.Text;
				MessageBox.Show(message, "SAH",
				                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
		}
		
		private static void serializer_UnknownAttribute (object sender, XmlAttributeEventArgs e)
		{
			// Reports the attribute's name and value; as with the other handlers, reading goes on
			// afterwards.
			XmlAttribute attr = e.Attr;
			string message = "Unable to read colors: unknown attribute: "+attr.Name+"='"+attr.Value+"'";
			MessageBox.Show(message, "SAH",
			                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		}
	}
}
