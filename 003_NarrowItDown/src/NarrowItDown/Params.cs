/*
 * Holds the tunable layout, animation, color and behavior values of the NarrowItDown game in one
 * object, and can save that object as XML to default.xml in the NarrowItDown folder of the table's
 * content directory. Each setting is a private field with a default initializer, exposed through a
 * public read/write property, because XmlSerializer writes only public read/write properties and
 * public fields. The few get-only properties (the player count clamp, the shadow layer count, the
 * bounce count and the card font weight) are derived or fixed, and are left out of the XML. A
 * shared instance is kept in the static sParams field, which the serializer ignores. The nested
 * ShadowRect type describes one entry of the ShadowRects array and is serialized inside it.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Windows;
using mivaVel.Table;

namespace NarrowItDown
{
    /// <summary>
    /// XmlSerializer can handle this class because it is public and has a public parameterless
    /// constructor. That constructor's body is empty, so a new instance carries exactly the field
    /// defaults below. An instance that XmlSerializer builds from XML keeps those defaults for any
    /// element the file lacks.
    /// </summary>
    public class Params
    {
        /// <summary>
        /// Subfolder name that Write appends to TableManager.ContentDirectory. The path is built by
        /// plain string concatenation, so the trailing backslash here is what separates the folder
        /// from the file name.
        /// </summary>
        private const String NARROW_IT_DOWN_DIR = "NarrowItDown\\";

        /// <summary>
        /// File name that Write creates or overwrites inside the NarrowItDown subfolder.
        /// </summary>
        private const String PARAMS_FILE = "default.xml";

  //*************************
    //  NON-configurable params fields
  //*************************

        /// <summary>
        /// The z-index to use for the bank word at zero depth,
        /// relative to the other bank words
        /// </summary>
        public const int BankWordZIndexBase = 100;

        /// <summary>
        /// The minimum number of players that is supported for this application
        /// </summary>
        private const int kMinPlayersSupported = 2;

        /// <summary>
        /// The maximum number of players that is supported for this application
        /// </summary>
        private const int kMaxPlayersSupported = 8;

        // A note on naming conventions:  Primitive types are prefaced with "k",
        // reference types are not (except singleton instances of Params).

        #region singleton accessor

        public static Params sParams;

        #endregion

    //*************************
    //  configurable params fields
    //*************************

        // essential: set correct display size in inches
        double kDisplaySize = 100;

        // !!!can be tuned
        double kCarouselFullWidth = 500;
        /// <summary>
        /// Carousel widths step down from the full width of 500 to 300 and then 250. The setters
        /// accept any value and do not keep that order.
        /// </summary>
        double kCarouselMediumWidth = 300;
        double kCarouselNarrowWidth = 250;
        /// <summary>
        /// Most fields below are read and written through a property with the same name minus the k
        /// prefix. Those setters store the value as given, with no range check.
        /// </summary>
        double kShrinkTime = .5; // in seconds
        double kOthersCardOpacity = .4;
        double kDarkenEffectOthersMargin = .05;
        double kDarkenEffectOthersBrightness = 1;
        double kDarkenEffectOthersIntensityBase = 0.2;
        double kDarkenEffectOthersIntensityRange = 0.3;
        double kDarkenEffectOwnMargin = 0.02;
        double kParkingDetachThreshold = -10;
        double kCarouselInternalMargin = 0.1;
        double kMinDblClickTime = 0.3; // in seconds
        double kMaxDblClickTime = 0.5; // in seconds
        double kImageCardSize = 150;
        double kMinCardSize = 1;
        double kMaxCardSize = 1.2;
        double kEOGButtonSize = 300;
        double kSpinnerBlurThreshold = 600;
        double kLifesLeftWidth = 160;
        /// <summary>
        /// Color.FromArgb takes alpha first, so this is opaque white: alpha 255, with red, green
        /// and blue all at 255.
        /// </summary>
        Color kImageCardBackground = Color.FromArgb(255, 255, 255, 255);
        double kLabelFontSize = 14;
        double kImageCardHeight = 185;
        double kImageCardCornerRadius = 10; 
        double kImageCardBlurRadius = 10;
        double kImageCardBlurDirection = -45;
        double kImageCardHMargin = 5;
        double kImageCardShadowSize = 20;
        double kImageCardShadowExpandTime = 0.4; // in seconds
        double kStarSize = 30; // in pixels
        double kSpinnerFadeInTime = 0.5; // in seconds
        double kSpinnerFadeOutTime = 1.5; // in seconds
        double kPlayerAreaFadeInTime = 0.5; // in seconds 
        double kPlayerAreaFadeOutTime = 0.5; // in seconds
        /// <summary>
        /// Three default layers, each built with the (thickness, opacity, radius) constructor.
        /// Thickness rises from -13 to -7 and opacity from 0.2 to 1, while radius falls from 14 to
        /// 9. ImageCardShadowGradient reports the length of this array, which is 3 by default.
        /// </summary>
        ShadowRect[] kShadowRect = { new ShadowRect(-13, 0.2, 14), new ShadowRect(-10, 0.3, 11),
                                     new ShadowRect(-7, 1, 9) };
        double kShadowRectExpand = 1.5; // in pixels
        double kImageCardBackgroundMargin = -5;
        double kImageCardBackgroundMarginRadius = 7;
        double kImageCardImageMargin = 8;
        double kCardSweepTime = 0.4; // in seconds
        double kCardParkingResizeTime = 0.3; // in seconds

        double kAskerGlowEffectSize = 30;
        double kBankWordShowIntervalS = 25; // in seconds
        double kBankWordOpacity = .3;
        double kBankWordAnimationDuration = 15; // in seconds
        double kBankWordSize = 100;
        double kCardShuffleTime = 1; // in seconds
        double kCardShuffleDelay = .15; // in seconds
        double kWellHeight = 110;
        double kCardShrinkTime = .8; //in seconds
        double kSinkRotationTime = .5; // in seconds
        double kSinkShrinkTime = 3; // in seconds
        double kCardReshuffleDelay = 1.8; // in seconds
        double kLifesLeftMargin = 5;
        /// <summary>
        /// Default screen size is 1024 by 768. The bank word toss margins and ranges below add up
        /// to these same numbers.
        /// </summary>
        double kScreenWidth = 1024;
        double kScreenHeight = 768;
        double kCardShuffleZReorderProbability = .5;
        double kMinimumSpinnerSpeed = 25;

        bool kRequireImageConfirm = true;
        double kActivityChooserArrowWidth = 100;
        double kActivityChooserArrowHeight = 150;
        double kActivityChooserItemWidth = 150;
        double kActivityChooserLabelSize = 15;
        double kCircleActivityChooserSize = 500;
        Color kActivityButtonForegroundColor = Color.FromArgb(255,
                                                              255, 255, 255);
        double kSinkShrinkTarget = 0.3;
        double kSinkFlipTime = 0.2; // in seconds

        bool kAllowFastConfirm = true;
        double kRevealSecretCardTime = 1;
        double kRevealSecretCardRotationTime = 40; // in seconds
        double kRevealSecretCardScale = 3.2;
        double kRevealSecretCardScaleTime = 4; // in seconds

        double kStarsScale = 2.6;
        int kMinTotalForReward = 5;
        double kMinDiscardFactor = .5;
        double kFlashFadeoutTime = .5;
        double kRewardStarFadeOutTime = 1; // in seconds
        double kRewardStarMinimumScale = 0.2;
        double kRewardStarMaximumScale = 25;
        double kRewardStarFadeOutDelay = 0.7;
        double kRewardStarRevolutions = 5;
        double kPlayerAreaBorderThickness = 3;
        /// <summary>
        /// Border and fill colors come in numbered pairs. All six are fully opaque (alpha 255).
        /// </summary>
        Color kAskerBorderColor1 = Color.FromArgb(255, 255, 255, 243);
        Color kAskerBorderColor2 = Color.FromArgb(255, 0, 78, 152);
        Color kGuesserBorderColor1 = Color.FromArgb(255,11, 117, 184);
        Color kGuesserBorderColor2 = Color.FromArgb(255, 2, 60, 97);
        Color kGuesserFillColor1 = Color.FromArgb(255, 128, 158, 133);
        Color kGuesserFillColor2 = Color.FromArgb(255, 92, 124, 99);
        bool kFloatingBankWord = false;
        double kBankWordTossHMargin = 200;
        double kBankWordTossVMargin = 200;
        /// <summary>
        /// With the defaults, margin, range and margin add up to the screen size: 200 + 624 + 200 =
        /// 1024 wide, and 200 + 368 + 200 = 768 high. Each setter changes one value on its own, so
        /// this sum only holds while the values are changed together.
        /// </summary>
        double kBankWordTossHRange = 624;
        /// <summary>
        /// Exposed as BankWordTossVRange with a capital V. The property name, not this field name,
        /// becomes the XML element.
        /// </summary>
        double kBankWordTossvRange = 368;
        double kBankWordZoomInTime = 3; // in seconds
        double kBankWordZoomOutTime = 1; // in seconds
        Color kBankWordColor = Color.FromArgb(255, 255, 255, 255);
        bool kBankWordAllowTranslate = true;
        double kPlayerAreaBorderOpacity = 0.7;
        double kWellCardSpacing = 1.1;
        Color kActivityChooserLabelColor = Color.FromArgb(255,
                                                            255, 255, 255);
        double kConfirmMarkSize = 24;
        bool kUseEffectForConfirm = false;
        double kSecretCardSize = 250;
        double kEOGTouchDelay = 7; // in seconds
        double kPanelSpacerSize = 30;
        double kSecretCardHideTime = 0.4;
        double kAskerBorderPulseTime = 0.7; // in seconds
        double kMinimumSpacerSize = 5;
        double kLifeStarFrameLength = .45; // in seconds
        /// <summary>
        /// Five size values. LifeStarBounceCount returns the array length, so adding or removing
        /// entries changes that count without any other edit.
        /// </summary>
        double[] kLifeStarSizeFrames = { 1, 2.5, .3, 2.5, 1 };
        Color kLifesLeftBackgroundColor = Color.FromArgb(255, 255, 255, 255);
        double kLockerMarginSize = 5;
        bool kAllowEmptyDiscard = false;
        int kCloseYourEyesImage = 2;
        int kDropZoneImage = 1;
        double kCardParkingMarginSize = 3;
        /// <summary>
        /// Alpha 191 out of 255 makes this color partly transparent, about 75 percent opaque. Every
        /// other color here is fully opaque.
        /// </summary>
        Color kTargetBrushColor = Color.FromArgb(191, 188, 189, 247);
        double kCardDropRadius = 50;
        bool kUseInnerDropIndicator = false;
        double kCardTurnBackTime = 0.4; // in seconds
        double kTextCardFontSize = 21;
        FontWeight kTextCardFontWeight = FontWeights.Bold;
        double kTextOnlyCardSpacerSize = 0.2;
        double kSecretCardFontSize = 40;
        double kParkingLabelSize = 16;
        double kEOG_LabelSpacerSize = .35;

    //*****************
    //  Constructors
    //*****************

        public Params()
        {

        }
    
    //*****************
    //  Externally visible operations (e.g. parsing or writing to configuration file )
    //*****************
        /// <summary>
        /// Writes this param settings object to 
        /// the default.xml in the NarrowItDown directory.
        /// </summary>
        public void Write()
        {
            // Plain concatenation, so TableManager.ContentDirectory must already end with a path
            // separator for the result to point inside it. The result is that directory followed
            // by NarrowItDown\default.xml.
            String path = TableManager.ContentDirectory +
                          NARROW_IT_DOWN_DIR + PARAMS_FILE;
            // Built for the Params type, so it writes the public read/write properties, including
            // each ShadowRect in ShadowRects. It skips get-only properties, private fields,
            // constants and the static sParams.
            XmlSerializer xml = new XmlSerializer(typeof(Params));
            try
            {
                // FileMode.Create replaces an existing default.xml or creates a new one. The
                // NarrowItDown subfolder itself must already exist, because a missing folder
                // throws DirectoryNotFoundException. The using block closes the stream even when
                // Serialize throws.
                using (Stream stream = new FileStream(path, FileMode.Create))
                {
                    // Serializes this instance, so the file receives the current property values,
                    // not the initializer defaults.
                    xml.Serialize(stream, this);
                }
            }
            catch (IOException e)
            {
                // Only IOException and its subclasses (DirectoryNotFoundException among them) are
                // caught here. The message goes to standard error and the caller is not told.
                // Other exceptions, such as UnauthorizedAccessException from the FileStream or
                // InvalidOperationException from Serialize, pass up to the caller.
                Console.Error.WriteLine("Error writing params file.");
                Console.Error.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Clamps TableManager.TotalLearners to the supported range of 2 to 8: 1 learner yields 2,
        /// 5 yields 5, and 12 yields 8. It is get-only and computed on every read, so it is never
        /// written to XML and follows any change in TotalLearners.
        /// </summary>
        public int MaxNumPlayers
        {
            get
            {
                // Read once into a local so that both comparisons and the returned value use the
                // same count.
                int totalLearners = TableManager.TotalLearners;
                if (totalLearners < kMinPlayersSupported)
                {
                    return kMinPlayersSupported;
                }
                else if (totalLearners > kMaxPlayersSupported)
                {
                    return kMaxPlayersSupported;
                }
                else
                {
                    return totalLearners;
                }
            }
        }

        /// <summary>
        /// Each property from here on is a direct get/set over its k field. XmlSerializer uses the
        /// property name as the element name, so renaming a property changes the element written to
        /// default.xml.
        /// </summary>
        public double DisplaySize
        {
            get { return kDisplaySize; }
            set { kDisplaySize = value; }
        }

        public double ShrinkTime
        {
            get { return kShrinkTime; }
            set { kShrinkTime = value; }
        }

        public double OthersCardOpacity
        {
            get { return kOthersCardOpacity; }
            set { kOthersCardOpacity = value; }
        }

        public double DarkenEffectOthersMargin
        {
            get { return kDarkenEffectOthersMargin; }
            set { kDarkenEffectOthersMargin = value; }
        }

        public double DarkenEffectOthersBrightness
        {
            get { return kDarkenEffectOthersBrightness; }
            set { kDarkenEffectOthersBrightness = value; }
        }

        public double DarkenEffectOthersIntensityBase
        {
            get { return kDarkenEffectOthersIntensityBase; }
            set { kDarkenEffectOthersIntensityBase = value; }
        }

        public double DarkenEffectOthersIntensityRange
        {
            get { return kDarkenEffectOthersIntensityRange; }
            set { kDarkenEffectOthersIntensityRange = value; }
        }

        public double DarkenEffectOwnMargin
        {
            get { return kDarkenEffectOwnMargin; }
            set { kDarkenEffectOwnMargin = value; }
        }

        public double ParkingDetachThreshold
        {
            get { return kParkingDetachThreshold; }
            set { kParkingDetachThreshold = value; }
        }

        public double CarouselInternalMargin
        {
            get { return kCarouselInternalMargin; }
            set { kCarouselInternalMargin = value; }
        }

        /// <summary>
        /// Stored as given. Nothing here keeps MinDblClickTime at or below MaxDblClickTime; the
        /// defaults are 0.3 and 0.5.
        /// </summary>
        public double MinDblClickTime
        {
            get { return kMinDblClickTime; }
            set { kMinDblClickTime = value; }
        }
 
        public double MaxDblClickTime
        {
            get { return kMaxDblClickTime; }
            set { kMaxDblClickTime = value; }
        }

        public double ImageCardSize
        {
            get { return kImageCardSize; }
            set { kImageCardSize = value; }
        }

        /// <summary>
        /// MaxCardSize (default 1.2) and MinCardSize (default 1) are set independently. Any
        /// ordering between them is up to the caller.
        /// </summary>
        public double MaxCardSize
        {
            get { return kMaxCardSize; }
            set { kMaxCardSize = value; }
        }

        public double MinCardSize
        {
            get { return kMinCardSize; }
            set { kMinCardSize = value; }
        }

        public double EOGButtonSize
        {
            get { return kEOGButtonSize; }
            set { kEOGButtonSize = value;}
        }

        public double SpinnerBlurThreshold
        {
            get { return kSpinnerBlurThreshold; }
            set { kSpinnerBlurThreshold = value; }
        }

        public double CarouselFullWidth
        {
            get { return kCarouselFullWidth; }
            set { kCarouselFullWidth = value; }
        }

        public double CarouselMediumWidth
        {
            get { return kCarouselMediumWidth; }
            set { kCarouselMediumWidth = value; }
        }

        public double CarouselNarrowWidth
        {
            get { return kCarouselNarrowWidth; }
            set { kCarouselNarrowWidth = value; }
        }

        public double LifesLeftWidth
        {
            get { return kLifesLeftWidth; }
            set { kLifesLeftWidth = value; }
        }

        /// <summary>
        /// A WPF Color is a struct, so the getter returns a copy. Changing channels on the returned
        /// value does not alter this setting; assign through the setter instead.
        /// </summary>
        public Color ImageCardBackground
        {
            get { return kImageCardBackground; }
            set { kImageCardBackground = value; }
        }

        public double LabelFontSize
        {
            get { return kLabelFontSize; }
            set { kLabelFontSize = value; }
        }

        public double ImageCardHeight
        {
            get { return kImageCardHeight; }
            set { kImageCardHeight = value; }
        }

        public double ImageCardCornerRadius
        {
            get { return kImageCardCornerRadius; }
            set { kImageCardCornerRadius = value; }
        }

        public double ImageCardBlurRadius
        {
            get { return kImageCardBlurRadius; }
            set { kImageCardBlurRadius = value; }
        }

        public double ImageCardBlurDirection
        {
            get { return kImageCardBlurDirection; }
            set { kImageCardBlurDirection = value; }
        }

        public double ImageCardHMargin
        {
            get { return kImageCardHMargin; }
            set { kImageCardHMargin = value; }
        }

        public double ImageCardShadowSize
        {
            get { return kImageCardShadowSize; }
            set { kImageCardShadowSize = value; }
        }

        public double ImageCardShadowExpandTime
        {
            get { return kImageCardShadowExpandTime; }
            set { kImageCardShadowExpandTime = value; }
        }

        public double StarSize
        {
            get { return kStarSize; }
            set { kStarSize = value; }
        }

        public double SpinnerFadeInTime
        {
            get { return kSpinnerFadeInTime; }
            set { kSpinnerFadeInTime = value; }
        }

        public double SpinnerFadeOutTime
        {
            get { return kSpinnerFadeOutTime; }
            set { kSpinnerFadeOutTime = value; }
        }

        public double PlayerAreaFadeInTime
        {
            get { return kPlayerAreaFadeInTime; }
            set { kPlayerAreaFadeInTime = value; }
        }

        public double PlayerAreaFadeOutTime
        {
            get { return kPlayerAreaFadeOutTime; }
            set { kPlayerAreaFadeOutTime = value; }
        }

        /// <summary>
        /// Derived from ShadowRects, so it is get-only and not written to XML. It reads the array
        /// on each call, giving 3 with the defaults, and ShadowRects must not be null when it is
        /// read.
        /// </summary>
        public int ImageCardShadowGradient
        {
            get { return ShadowRects.Length; }
        }

        /// <summary>
        /// Returns the stored array itself, so changing an element through it changes this setting
        /// directly. XmlSerializer writes the array as a sequence of ShadowRect elements.
        /// </summary>
        public ShadowRect[] ShadowRects
        {
            get { return kShadowRect; }
            set { kShadowRect = value; }
        }

        public double ShadowRectExpand
        {
            get { return kShadowRectExpand; }
            set { kShadowRectExpand = value; }
        }

        public double ImageCardBackgroundMargin
        {
            get { return kImageCardBackgroundMargin; }
            set { kImageCardBackgroundMargin = value; }
        }

        public double ImageCardBackgroundMarginRadius
        {
            get { return kImageCardBackgroundMarginRadius; }
            set { kImageCardBackgroundMarginRadius = value; }
        }

        public double ImageCardImageMargin
        {
            get { return kImageCardImageMargin; }
            set { kImageCardImageMargin = value; }
        }

        public double CardSweepTime
        {
            get { return kCardSweepTime; }
            set { kCardSweepTime = value; }
        }

        public double CardParkingResizeTime
        {
            get { return kCardParkingResizeTime; }
            set { kCardParkingResizeTime = value; }
        }

        public double AskerGlowEffectSize
        {
            get { return kAskerGlowEffectSize; }
            set { kAskerGlowEffectSize = value; }
        }

        public double BankWordShowIntervalS
        {
            get { return kBankWordShowIntervalS; }
            set { kBankWordShowIntervalS = value; }
        }

        public double BankWordOpacity
        {
            get { return kBankWordOpacity; }
            set { kBankWordOpacity = value; }
        }

        public double BankWordAnimationDuration
        {
            get { return kBankWordAnimationDuration; }
            set { kBankWordAnimationDuration = value; }
        }

        public double BankWordSize
        {
            get { return kBankWordSize; }
            set { kBankWordSize = value; }
        }

        public double CardShuffleTime
        {
            get { return kCardShuffleTime; }
            set { kCardShuffleTime = value; }
        }

        public double CardShuffleDelay
        {
            get { return kCardShuffleDelay; }
            set { kCardShuffleDelay = value; }
        }

        public double WellHeight
        {
            get { return kWellHeight; }
            set { kWellHeight = value; }
        }

        public double CardShrinkTime
        {
            get { return kCardShrinkTime; }
            set { kCardShrinkTime = value; }
        }

        public double SinkRotationTime
        {
            get { return kSinkRotationTime; }
            set { kSinkRotationTime = value; }
        }

        public double SinkShrinkTime
        {
            get { return kSinkShrinkTime; }
            set { kSinkShrinkTime = value; }
        }

        public double CardReshuffleDelay
        {
            get { return kCardReshuffleDelay; }
            set { kCardReshuffleDelay = value; }
        }

        public double LifesLeftMargin
        {
            get { return kLifesLeftMargin; }
            set { kLifesLeftMargin = value; }
        }

        /// <summary>
        /// ScreenWidth and ScreenHeight can be changed like any other value. The bank word toss
        /// defaults sum to 1024 and 768, but they are not recomputed when these change.
        /// </summary>
        public double ScreenWidth
        {
            get { return kScreenWidth; }
            set { kScreenWidth = value; }
        }

        public double ScreenHeight
        {
            get { return kScreenHeight; }
            set { kScreenHeight = value; }
        }

        public double CardShuffleZReorderProbability
        {
            get { return kCardShuffleZReorderProbability; }
            set { kCardShuffleZReorderProbability = value; }
        }

        public double MinimumSpinnerSpeed
        {
            get { return kMinimumSpinnerSpeed; }
            set { kMinimumSpinnerSpeed = value; }
        }

        public bool RequireImageConfirm
        {
            get { return kRequireImageConfirm; }
            set { kRequireImageConfirm = value; }
        }

        public double ActivityChooserArrowWidth
        {
            get { return kActivityChooserArrowWidth; }
            set { kActivityChooserArrowWidth = value; }
        }

        public double ActivityChooserArrowHeight
        {
            get { return kActivityChooserArrowHeight; }
            set { kActivityChooserArrowHeight = value; }
        }

        public double ActivityChooserItemWidth
        {
            get { return kActivityChooserItemWidth; }
            set { kActivityChooserItemWidth = value; }
        }

        public double ActivityChooserLabelSize
        {
            get { return kActivityChooserLabelSize; }
            set { kActivityChooserLabelSize = value; }
        }

        public double CircleActivityChooserSize
        {
            get { return kCircleActivityChooserSize; }
            set { kCircleActivityChooserSize = value; }
        }

        public Color ActivityButtonForegroundColor
        {
            get { return kActivityButtonForegroundColor; }
            set { kActivityButtonForegroundColor = value; }
        }

        public double SinkShrinkTarget
        {
            get { return kSinkShrinkTarget; }
            set { kSinkShrinkTarget = value; }
        }

        public double SinkFlipTime
        {
            get { return kSinkFlipTime; }
            set { kSinkFlipTime = value; }
        }

        public bool AllowFastConfirm
        {
            get { return kAllowFastConfirm; }
            set { kAllowFastConfirm = value;}
        }

        public double RevealSecretCardTime
        {
            get { return kRevealSecretCardTime; }
            set { kRevealSecretCardTime = value; }
        }
        
        public double RevealSecretCardRotationTime
        {
            get { return kRevealSecretCardRotationTime; }
            set { kRevealSecretCardRotationTime = value; }
        }

        public double RevealSecretCardScale
        {
            get { return kRevealSecretCardScale; }
            set { kRevealSecretCardScale = value; }
        }

        public double RevealSecretCardScaleTime
        {
            get { return kRevealSecretCardScaleTime; }
            set { kRevealSecretCardScaleTime = value; }
        }

        public double StarsScale
        {
            get { return kStarsScale; }
            set { kStarsScale = value; }
        }

        public int MinTotalForReward
        {
            get { return kMinTotalForReward; }
            set { kMinTotalForReward = value; }
        }

        public double MinDiscardFactor
        {
            get { return kMinDiscardFactor; }
            set { kMinDiscardFactor = value; }
        }

        public double FlashFadeoutTime
        {
            get { return kFlashFadeoutTime; }
            set { kFlashFadeoutTime = value; }
        }

        public double RewardStarFadeOutTime
        {
            get { return kRewardStarFadeOutTime; }
            set { kRewardStarFadeOutTime = value; }
        }

        public double RewardStarMaximumScale
        {
            get { return kRewardStarMaximumScale; }
            set { kRewardStarMaximumScale = value; }
        }

        public double RewardStarFadeOutDelay
        {
            get { return kRewardStarFadeOutDelay; }
            set { kRewardStarFadeOutDelay = value; }
        }

        public double RewardStarRevolutions
        {
            get { return kRewardStarRevolutions; }
            set { kRewardStarRevolutions = value; }
        }

        public double RewardStarMinimumScale
        {
            get { return kRewardStarMinimumScale; }
            set { kRewardStarMinimumScale = value; }
        }

        public double PlayerAreaBorderThickness
        {
            get { return kPlayerAreaBorderThickness; }
            set { kPlayerAreaBorderThickness = value; }
        }

        public Color AskerBorderColor1
        {
            get { return kAskerBorderColor1; }
            set { kAskerBorderColor1 = value; }
        }

        public Color AskerBorderColor2
        {
            get { return kAskerBorderColor2; }
            set { kAskerBorderColor2 = value; }
        }

        public Color GuesserBorderColor1
        {
            get { return kGuesserBorderColor1; }
            set { kGuesserBorderColor1 = value; }
        }

        public Color GuesserBorderColor2
        {
            get { return kGuesserBorderColor2; }
            set { kGuesserBorderColor2 = value; }
        }

        public Color GuesserFillColor1
        {
            get { return kGuesserFillColor1; }
            set { kGuesserFillColor1 = value; }
        }

        public Color GuesserFillColor2
        {
            get { return kGuesserFillColor2; }
            set { kGuesserFillColor2 = value; }
        }
            
        public bool FloatingBankWord
        {
            get { return kFloatingBankWord; }
            set { kFloatingBankWord = value; }
        }

        public double BankWordTossHMargin
        {
            get { return kBankWordTossHMargin; }
            set { kBankWordTossHMargin = value; }
        }

        public double BankWordTossVMargin
        {
            get { return kBankWordTossVMargin; }
            set { kBankWordTossVMargin = value; }
        }

        public double BankWordTossHRange
        {
            get { return kBankWordTossHRange; }
            set { kBankWordTossHRange = value; }
        }

        /// <summary>
        /// Named with a capital V while its field is kBankWordTossvRange. The XML element follows
        /// this property name.
        /// </summary>
        public double BankWordTossVRange
        {
            get { return kBankWordTossvRange; }
            set { kBankWordTossvRange = value; }
        }

        public double BankWordZoomInTime
        {
            get { return kBankWordZoomInTime; }
            set { kBankWordZoomInTime = value; }
        }

        public double BankWordZoomOutTime
        {
            get { return kBankWordZoomOutTime; }
            set { kBankWordZoomOutTime = value; }
        }

        public Color BankWordColor
        {
            get { return kBankWordColor; }
            set { kBankWordColor = value; }
        }

        public bool BankWordAllowTranslate
        {
            get { return kBankWordAllowTranslate; }
            set { kBankWordAllowTranslate = value; }
        }

        public double PlayerAreaBorderOpacity
        {
            get { return kPlayerAreaBorderOpacity; }
            set { kPlayerAreaBorderOpacity = value; }
        }

        public double WellCardSpacing
        {
            get { return kWellCardSpacing; }
            set { kWellCardSpacing = value; }
        }

        /// <summary>
        /// Default is opaque white, the same value as ActivityButtonForegroundColor. The two are
        /// stored separately, so changing one leaves the other as it was.
        /// </summary>
        public Color ActivityChooserLabelColor
        {
            get {return kActivityChooserLabelColor; }
            set {kActivityChooserLabelColor = value; }
        }

        public double ConfirmMarkSize
        {
            get { return kConfirmMarkSize; }
            set { kConfirmMarkSize = value; }
        }

        public bool UseEffectForConfirm
        {
            get { return kUseEffectForConfirm; }
            set { kUseEffectForConfirm = value; }
        }

        public double SecretCardSize
        {
            get { return kSecretCardSize; }
            set { kSecretCardSize = value; }
        }

        public double EOGTouchDelay
        {
            get { return kEOGTouchDelay; }
            set { kEOGTouchDelay = value; }
        }

        public double LifeStarFrameLength
        {
            get { return kLifeStarFrameLength; }
            set { kLifeStarFrameLength = value; }
        }

        /// <summary>
        /// Returns the stored array itself. Replacing the array through the setter changes
        /// LifeStarBounceCount, while editing its elements keeps the count. A null array would make
        /// LifeStarBounceCount throw when read.
        /// </summary>
        public double[] LifeStarSizeFrames
        {
            get { return kLifeStarSizeFrames; }
            set { kLifeStarSizeFrames = value; }
        }

        /// <summary>
        /// Length of LifeStarSizeFrames, 5 by default. It is get-only, so it is left out of the XML
        /// and recomputed on every read.
        /// </summary>
        public int LifeStarBounceCount
        {
            get { return LifeStarSizeFrames.Length; }
        }

        public double PanelSpacerSize
        {
            get { return kPanelSpacerSize; }
            set { kPanelSpacerSize = value; }
        }

        public double SecretCardHideTime
        {
            get { return kSecretCardHideTime; }
            set { kSecretCardHideTime = value; }
        }

        public double AskerBorderPulseTime
        {
            get { return kAskerBorderPulseTime; }
            set { kAskerBorderPulseTime = value; }
        }

        public double MinimumSpacerSize
        {
            get { return kMinimumSpacerSize; }
            set { kMinimumSpacerSize = value; }
        }

        public Color LifesLeftBackgroundColor
        {
            get { return kLifesLeftBackgroundColor; }
            set { kLifesLeftBackgroundColor = value; }
        }

        public double LockerMarginSize
        {
            get { return kLockerMarginSize; }
            set { kLockerMarginSize = value; }
        }

        public bool AllowEmptyDiscard
        {
            get { return kAllowEmptyDiscard; }
            set { kAllowEmptyDiscard = value; }
        }

        /// <summary>
        /// Integer setting with a default of 2, stored and serialized as a plain number like the
        /// doubles.
        /// </summary>
        public int CloseYourEyesImage
        {
            get { return kCloseYourEyesImage; }
            set { kCloseYourEyesImage = value; }
        }

        public int DropZoneImage
        {
            get { return kDropZoneImage; }
            set { kDropZoneImage = value; }
        }

        public double CardParkingMarginSize
        {
            get { return kCardParkingMarginSize; }
            set { kCardParkingMarginSize = value; }
        }

        public Color TargetBrushColor
        {
            get { return kTargetBrushColor; }
            set { kTargetBrushColor = value; }
        }

        public double CardDropRadius
        {
            get { return kCardDropRadius; }
            set { kCardDropRadius = value; }
        }

        public bool UseInnerDropIndicator
        {
            get { return kUseInnerDropIndicator; }
            set { kUseInnerDropIndicator = value; }
        }

        public double CardTurnBackTime
        {
            get { return kCardTurnBackTime; }
            set { kCardTurnBackTime = value; }
        }

        public double TextCardFontSize
        {
            get { return kTextCardFontSize; }
            set { kTextCardFontSize = value; }
        }

        /// <summary>
        /// Get-only, so XmlSerializer skips it. The value is FontWeights.Bold from the field
        /// initializer, and the field has no other assignment, so changing it means editing that
        /// initializer.
        /// </summary>
        public System.Windows.FontWeight TextCardFontWeight
        {
            get { return kTextCardFontWeight; }
        }

        public double TextOnlyCardSpacerSize
        {
            get { return kTextOnlyCardSpacerSize; }
            set { kTextOnlyCardSpacerSize = value; }
        }

        public double SecretCardFontSize
        {
            get { return kSecretCardFontSize; }
            set { kSecretCardFontSize = value; }
        }

        public double ParkingLabelSize
        {
            get { return kParkingLabelSize; }
            set { kParkingLabelSize = value; }
        }
        
        /// <summary>
        /// The underscore stays in the XML element name, since the property name is used as is.
        /// </summary>
        public double EOG_LabelSpacerSize
        {
            get { return kEOG_LabelSpacerSize; }
            set { kEOG_LabelSpacerSize = value; }
        }

        /// <summary>
        /// One entry of ShadowRects. It is public and has a parameterless constructor, so
        /// XmlSerializer can write it and rebuild it, with Thickness, Opacity and Radius as child
        /// elements.
        /// </summary>
        public class ShadowRect
        {
            /// <summary>
            /// Backing fields follow the same k naming as Params. Only the public properties below
            /// are serialized.
            /// </summary>
            double kThickness;
            double kOpacity;
            double kRadius;

            /// <summary>
            /// Defaults are thickness 0, opacity 1 and radius 0. XmlSerializer calls this
            /// constructor and then sets only the properties present in the XML, so an entry with
            /// no Opacity element keeps 1.
            /// </summary>
            public ShadowRect()
            {
                Thickness = 0;
                Opacity = 1;
                Radius = 0;
            }

            /// <summary>
            /// Used by the ShadowRects field initializer. It stores the three values through the
            /// properties as given, with no checks.
            /// </summary>
            public ShadowRect(double thickness, double opacity, double radius)
            {
                Thickness = thickness;
                Opacity = opacity;
                Radius = radius;
            }

            public double Thickness
            {
                get { return kThickness; }
                set { kThickness = value; }
            }
            public double Opacity
            {
                get { return kOpacity; }
                set { kOpacity = value; }
            }
            public double Radius
            {
                get { return kRadius; }
                set { kRadius = value; }
            }
        }    
    }
}
