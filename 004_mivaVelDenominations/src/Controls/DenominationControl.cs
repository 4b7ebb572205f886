/*
 * Builds a fixed-size picture of one money denomination, either a coin image from one of nine
 * country sets or a grid of coloured blocks, and shows it as the control's content. Each
 * constructor records value, type and style and then calls CreateDenomination, which picks one
 * builder by type. The Type and Style setters call it again, so the picture is rebuilt whenever
 * either changes. Each builder lays out shapes on a scratch Canvas, sizes it, passes it to the
 * GetBitmap extension and stores the result as an ImageBrush on the shared rectangle
 * m_renderContent, together with that rectangle's width and height. A value that a builder does
 * not list leaves m_renderContent as it was, so the control shows the last picture built, or none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using mivaVel.Controls;
using mivaVel.Denominations.Resources;
using mivaVel.Extensions;

//Resharper disable All

namespace mivaVel.Denominations.Controls
{
    /// <summary>
    /// Its Content is the single m_renderContent rectangle, assigned once in the main constructor.
    /// Later rebuilds only change that rectangle's Fill, Width and Height, so the content object is
    /// never swapped.
    /// </summary>
    public class DenominationControl : InteractiveControl
    {
        //Russian Measurements
        private const double Russia1Diameter = 15.5;
        /// <summary>
        /// Coin diameters per face value. A builder multiplies the chosen one by
        /// DenominationDefaultScale, so Russia1Diameter 15.5 gives a 46.5 by 46.5 coin before the
        /// shadow margin. Every value a builder's switch accepts must pair with one constant from
        /// these tables.
        /// </summary>
        private const double Russia10Diameter = 17.5;
        private const double Russia50Diameter = 19.5;
        private const double Russia100Diameter = 20.5;
        private const double Russia200Diameter = 23;
        private const double Russia500Diameter = 25;

        //Mexico Measurements
        private const double Mexico5Diameter = 15.5;
        /// <summary>
        /// Mexico has the largest set, eight values up to 2000. Mexico2000Diameter 32 scales to 96,
        /// and with the shadow margin the single-style picture is 103 by 103.
        /// </summary>
        private const double Mexico10Diameter = 17;
        private const double Mexico20Diameter = 19.5;
        private const double Mexico50Diameter = 22;
        private const double Mexico100Diameter = 21;
        private const double Mexico500Diameter = 25.5;
        private const double Mexico1000Diameter = 28;
        private const double Mexico2000Diameter = 32;

        //China Measurements
        private const double China10Diameter = 20;
        /// <summary>
        /// Only three Chinese values have a size. CreateDenominationChina therefore draws nothing
        /// for any value other than 10, 50 and 100.
        /// </summary>
        private const double China50Diameter = 23;
        private const double China100Diameter = 26.5;

        //Australia Measurements
        private const double Australia5Diameter = 19.41;
        /// <summary>
        /// Sizes need not grow with value. Australia100Diameter 25 scales to 75 while
        /// Australia50Diameter 31.50 scales to 94.5, so a 100 coin is drawn smaller than a 50 coin.
        /// </summary>
        private const double Australia10Diameter = 23.60;
        private const double Australia20Diameter = 28.52;
        private const double Australia50Diameter = 31.50;
        private const double Australia100Diameter = 25;
        private const double Australia200Diameter = 20.5;
        
        //Brazil Measurements
        private const double Brazil1Diameter = 17;
        /// <summary>
        /// Brazil5Diameter 22 is larger than Brazil10Diameter 20, so 5 comes out 66 units wide and
        /// 10 comes out 60 before the margin.
        /// </summary>
        private const double Brazil5Diameter = 22;
        private const double Brazil10Diameter = 20;
        private const double Brazil25Diameter = 25;
        private const double Brazil50Diameter = 23;
        private const double Brazil100Diameter = 27;

        //Canada Measurements
        private const double Canada1Diameter = 19.05;
        /// <summary>
        /// Fractional sizes are truncated later. Canada10Diameter 18.03 scales to 54.09, which
        /// becomes 54 and then 61 once the margin is added.
        /// </summary>
        private const double Canada5Diameter = 21.2;
        private const double Canada10Diameter = 18.03;
        private const double Canada25Diameter = 23.88;
        private const double Canada100Diameter = 26.5;
        private const double Canada200Diameter = 28;

        //Europe Measurements
        private const double Europe1Diameter = 16.25;
        /// <summary>
        /// Europe lists eight values including 2. Each one is reached only through the matching
        /// case in CreateDenominationEurope.
        /// </summary>
        private const double Europe2Diameter = 18.75;
        private const double Europe5Diameter = 21.25;
        private const double Europe10Diameter = 19.75;
        private const double Europe20Diameter = 22.25;
        private const double Europe50Diameter = 24.25;
        private const double Europe100Diameter = 23.25;
        private const double Europe200Diameter = 25.75;
        
        //US Measurements
        private const double US1Diameter = 19.05;
        /// <summary>
        /// The US table has five entries, so 50 and 200 are not drawn for this type even though
        /// other countries accept them.
        /// </summary>
        private const double US5Diameter = 21.21;
        private const double US10Diameter = 17.91;
        private const double US25Diameter = 24.26;
        private const double US100Diameter = 26.5;

        //UK Measurements
        private const double UK1Diameter = 20.03;
        /// <summary>
        /// The UK set matches Europe's eight values, but with its own sizes. UK2Diameter 25.90
        /// scales to 77.7, which gives an 84 by 84 single picture.
        /// </summary>
        private const double UK2Diameter = 25.90;
        private const double UK5Diameter = 18.00;
        private const double UK10Diameter = 24.50;
        private const double UK20Diameter = 21.40;
        private const double UK50Diameter = 27.30;
        private const double UK100Diameter = 22.50;
        private const double UK200Diameter = 28.40;

        //Block Measurements
        private const double BlockSize = 10;
        
        /// <summary>
        /// Factor from a table diameter to drawn size. Every coin builder applies it to both width
        /// and height. Block pictures use their own 30-unit cell, so changing this resizes coins
        /// only.
        /// </summary>
        private const double DenominationDefaultScale = 3;
        /// <summary>
        /// Whole units added to the width and height of every coin bitmap. The coin shapes sit at
        /// the canvas origin, so the extra space forms a margin on the right and bottom edges,
        /// where the rectangles' drop shadow falls.
        /// </summary>
        private const int DropShadowOffset = 7;

        /// <summary>
        /// Base colour for each block value, used at the centre stop of the block gradient.
        /// CreateDenominationBlock indexes this with the value directly, so only 1, 5, 10, 25, 50
        /// and 100 get past the lookup. The Dictionary indexer throws KeyNotFoundException for any
        /// other value of 100 or less.
        /// </summary>
        private readonly Dictionary<int, Color> m_blockColors = new Dictionary<int, Color>
                                                                  {
                                                                      {1, Colors.Red},
                                                                      {5, Colors.Green},
                                                                      {10, Colors.Orange},
                                                                      {25, Colors.Purple},
                                                                      {50, Colors.Blue},
                                                                      {100, Colors.Yellow}
                                                                  };
        /// <summary>
        /// The one rectangle shown as Content. Each successful build gives it a fresh ImageBrush
        /// and resets its Width and Height, and the Background property reads its Fill back.
        /// </summary>
        private readonly Rectangle m_renderContent = new Rectangle();
        /// <summary>
        /// Face value. Only the constructor sets it. Each builder switches on it to choose an image
        /// and diameter, or a colour and grid shape.
        /// </summary>
        private int m_iValue;
        /// <summary>
        /// Selects the builder in CreateDenomination. Setting it through Type rebuilds the picture
        /// at once.
        /// </summary>
        private DenominationType m_type;
        /// <summary>
        /// Chooses between the one-item layout and the stacked or single-square layout inside each
        /// builder.
        /// </summary>
        private DenominationStyle m_style;
        /// <summary>
        /// Backing flag for InUse. It plays no part in building the picture.
        /// </summary>
        private bool bInUse;

        /// <summary>
        /// A single block of value 1, which is a key of m_blockColors. It gets one column and one
        /// row, so the picture is 30 by 30.
        /// </summary>
        public DenominationControl()
            : this(1, DenominationType.Block, DenominationStyle.Single)
        {
        }

        /// <summary>
        /// Block type and single style are assumed. The value must be a key of m_blockColors or the
        /// lookup throws, unless it is above 100, in which case nothing is drawn.
        /// </summary>
        public DenominationControl(int value)
            : this(value, DenominationType.Block, DenominationStyle.Single)
        {
        }

        /// <summary>
        /// Single style is assumed. The value must be one the chosen type's builder lists,
        /// otherwise the rectangle is left without a fill.
        /// </summary>
        public DenominationControl(int value, DenominationType type)
            : this(value, type, DenominationStyle.Single)
        {
        }

        /// <summary>
        /// The three fields must be set before CreateDenomination, because every builder reads
        /// m_iValue and m_style and the dispatcher reads m_type.
        /// </summary>
        public DenominationControl(int value, DenominationType type, DenominationStyle style)
        {
            m_iValue = value;
            m_type = type;
            m_style = style;

            CreateDenomination();
            // The same rectangle the builder just filled. Because rebuilding changes it in place,
            // Content never needs to be reassigned.
            Content = m_renderContent;
        }

        /// <summary>
        /// Read-only, with no setter. A different value therefore needs a new control.
        /// </summary>
        public int Value
        {
            get { return m_iValue; }
        }

        public DenominationType Type
        {
            get { return m_type; }
            set
            {
                // The rebuild runs right away with the current value. If the new type's builder
                // does not list that value, the old picture stays, now paired with the new type.
                // For example, a Europe 2 coin switched to US keeps the Europe image. Switching
                // such a value to Block makes the colour lookup throw.
                m_type = value;
                CreateDenomination();
            }
        }

        public DenominationStyle Style
        {
            get { return m_style; }
            set
            {
                // Rebuilds with the same value and type. Changing a coin from Single to Collection
                // adds a fifth of the coin height: Russia 1 goes from 53 by 53 to 53 by 62.
                m_style = value;
                CreateDenomination();
            }
        }

        /// <summary>
        /// Returns the brush built most recently. It is null when no builder has ever filled the
        /// rectangle, for example a Russia control created with value 5. There is no setter, so the
        /// picture cannot be changed through this property.
        /// </summary>
        public Brush Background
        {
            get { return m_renderContent.Fill; }
        }

        /// <summary>
        /// Dispatches on m_type to exactly one builder. A type outside these ten cases does nothing
        /// and leaves the previous picture in place.
        /// </summary>
        private void CreateDenomination()
        {
            switch (m_type)
            {
                case DenominationType.Australia:
                    CreateDenominationAustralia();
                    break;
                case DenominationType.China:
                    CreateDenominationChina();
                    break;
                case DenominationType.Russia:
                    CreateDenominationRussia();
                    break;
                case DenominationType.Brazil:
                    CreateDenominationBrazil();
                    break;
                case DenominationType.Mexico:
                    CreateDenominationMexico();
                    break;
                case DenominationType.Canada:
                    CreateDenominationCanada();
                    break;
                case DenominationType.Europe:
                    CreateDenominationEurope();
                    break;
                case DenominationType.US:
                    CreateDenominationUS();
                    break;
                case DenominationType.UK:
                    CreateDenominationUK();
                    break;
                case DenominationType.Block:
                    CreateDenominationBlock();
                    break;
            }
        }

        /// <summary>
        /// The first switch loads the coin image for the value from CoinLibrary into a BitmapImage
        /// and picks its diameter. An unlisted value returns before anything is drawn, keeping the
        /// old Fill and size. The second switch lays out one or three image rectangles on a Canvas
        /// according to style. The last lines turn that canvas into the new brush and size. The
        /// other country builders repeat these same steps with their own values, images and
        /// diameters.
        /// </summary>
        private void CreateDenominationRussia()
        {
            // Created before the value is checked, so each case only has to call SetSource. On the
            // default path it is simply dropped.
            var bitmap = new BitmapImage();
            // Remains 0 only on the default path, which returns, so the drawing code below never
            // sees a zero diameter.
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 1:
                    bitmap.SetSource(CoinLibrary.Russia1_Coin);
                    coinDiameter = Russia1Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.Russia10_Coin);
                    coinDiameter = Russia10Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.Russia50_Coin);
                    coinDiameter = Russia50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.Russia100_Coin);
                    coinDiameter = Russia100Diameter;
                    break;
                case 200:
                    bitmap.SetSource(CoinLibrary.Russia200_Coin);
                    coinDiameter = Russia200Diameter;
                    break;
                case 500:
                    bitmap.SetSource(CoinLibrary.Russia500_Coin);
                    coinDiameter = Russia500Diameter;
                    break;

                default:
                    return;
            }

            // Scratch canvas. It is not added to the control; it is only handed to GetBitmap at
            // the end.
            Canvas coin = new Canvas();
            // One brush is shared by every rectangle in the layout, so all copies show the same
            // image.
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };

            switch (m_style)
            {
                case DenominationStyle.Single:
                    // The canvas size is set first because the rectangle below copies it. For
                    // Russia 10, 17.5 times 3 gives 52.5 for both dimensions.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        // Placed at the canvas origin. Its DropShadowEffect extends past its edges
                        // into the margin that DropShadowOffset adds.
                        Rectangle one = new Rectangle
                                            {
                                                Fill = coinFill,
                                                Effect = new DropShadowEffect(),
                                                Width = coin.Width,
                                                Height = coin.Height
                                            };
                        
                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // Three equal copies stacked with a vertical stagger. In a Canvas, children
                    // added later are drawn on top. "three", added last at Top 0, covers the upper
                    // part of the others, and "two" and "one2" show as edges below it.
                    Rectangle three = new Rectangle
                                          {
                                              Width = coinDiameter * DenominationDefaultScale,
                                              Height = coinDiameter * DenominationDefaultScale,
                                              Fill = coinFill,
                                              Effect = new DropShadowEffect()
                                          };

                    Rectangle two = new Rectangle
                                        {
                                            Width = coinDiameter * DenominationDefaultScale,
                                            Height = coinDiameter * DenominationDefaultScale,
                                            Fill = coinFill,
                                            Effect = new DropShadowEffect()
                                        };

                    Rectangle one2 = new Rectangle
                                         {
                                             Width = coinDiameter * DenominationDefaultScale,
                                             Height = coinDiameter * DenominationDefaultScale,
                                             Fill = coinFill,
                                             Effect = new DropShadowEffect()
                                         };

                    // This add order fixes the stacking. Reversing it would put the lowest copy on
                    // top.
                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    // Offsets are fractions of the coin height, so the stack looks the same at any
                    // diameter. For Russia 500, 25 times 3 is 75, giving offsets of 7.5 and 15.
                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    // The canvas must reach the bottom of the lowest copy, which ends at 0.2 h
                    // plus h, hence 1.2 times the height. For Russia 500 that is 90.
                    coin.Width = three.Width;
                    coin.Height = 1.2*three.Height;

                    break;
            }
            // Both sizes are truncated to whole units before the margin is added. Russia 1 single
            // gives (int)46.5, which is 46, plus 7, for a result of 53.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            // GetBitmap's result is cast to BitmapSource and wrapped in a new ImageBrush. The
            // rectangle gets the same whole-unit width and height passed to GetBitmap.
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 5, 10, 20, 50, 100, 500, 1000 and 2000. Any other value, including 1, returns
        /// early and leaves the previous picture unchanged.
        /// </summary>
        private void CreateDenominationMexico()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 5:
                    bitmap.SetSource(CoinLibrary.Mexico5_Coin);
                    coinDiameter = Mexico5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.Mexico10_Coin);
                    coinDiameter = Mexico10Diameter;
                    break;
                case 20:
                    bitmap.SetSource(CoinLibrary.Mexico20_Coin);
                    coinDiameter = Mexico20Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.Mexico50_Coin);
                    coinDiameter = Mexico50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.Mexico100_Coin);
                    coinDiameter = Mexico100Diameter;
                    break;
                case 500:
                    bitmap.SetSource(CoinLibrary.Mexico500_Coin);
                    coinDiameter = Mexico500Diameter;
                    break;
                case 1000:
                    bitmap.SetSource(CoinLibrary.Mexico1000_Coin);
                    coinDiameter = Mexico1000Diameter;
                    break;
                case 2000:
                    bitmap.SetSource(CoinLibrary.Mexico2000_Coin);
                    coinDiameter = Mexico2000Diameter;
                    break;

                default:
                    return;
            }

            // A fresh canvas and brush are made on every rebuild, so nothing from an earlier
            // picture carries over except the m_renderContent rectangle itself.
            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };
            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For Mexico 50, 22 times 3 gives 66 for both the canvas and its one
                    // rectangle.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // Same three-copy stack as the other coin builders. The copies differ only in
                    // their Top offset, set after they are added.
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    // For Mexico 50 the coin height is 66, so "two" sits at 6.6 and "one2" at
                    // 13.2.
                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    // For Mexico 50 the canvas becomes 66 wide and 79.2 high.
                    coin.Width = three.Width;
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // Truncating 66 and 79.2 and adding 7 gives a Mexico 50 collection picture of 73 by
            // 86.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Only 10, 50 and 100 are drawn. Every other value returns through the default case.
        /// </summary>
        private void CreateDenominationChina()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 10:
                    bitmap.SetSource(CoinLibrary.China10_Coin);
                    coinDiameter = China10Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.China50_Coin);
                    coinDiameter = China50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.China100_Coin);
                    coinDiameter = China100Diameter;
                    break;
                default:
                    return;
            }

            Canvas coin = new Canvas();
            // The brush shows whichever of the three images was loaded into bitmap above.
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };

            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For China 100, 26.5 times 3 gives 79.5, and the single picture becomes 86 by
                    // 86 after truncation and margin.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // The stacked layout for China 100 spans 79.5 by 95.4 before truncation.
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    coin.Width = three.Width;
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // For the China 100 stack, (int)95.4 plus 7 gives a height of 102, and the width is
            // 86.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 1, 5, 10, 25, 50 and 100. Because of the size table, 5 is drawn larger than 10.
        /// </summary>
        private void CreateDenominationBrazil()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 1:
                    bitmap.SetSource(CoinLibrary.Brazil1_Coin);
                    coinDiameter = Brazil1Diameter;
                    break;
                case 5:
                    bitmap.SetSource(CoinLibrary.Brazil5_Coin);
                    coinDiameter = Brazil5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.Brazil10_Coin);
                    coinDiameter = Brazil10Diameter;
                    break;
                case 25:
                    bitmap.SetSource(CoinLibrary.Brazil25_Coin);
                    coinDiameter = Brazil25Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.Brazil50_Coin);
                    coinDiameter = Brazil50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.Brazil100_Coin);
                    coinDiameter = Brazil100Diameter;
                    break;

                default:
                    return;
            }

            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };
            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For Brazil 25, 25 times 3 gives a 75 by 75 canvas.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // Each copy gets the full coin size. Only the outer canvas height grows to fit
                    // the stagger.
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    // For Brazil 25 the offsets are 7.5 and 15, and the canvas height becomes 90.
                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    coin.Width = three.Width;
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // The Brazil 25 stack ends up 82 by 97 once the margin is added.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 5, 10, 20, 50, 100 and 200. Values such as 1 or 2 return without drawing.
        /// </summary>
        private void CreateDenominationAustralia()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 5:
                    bitmap.SetSource(CoinLibrary.Australia5_Coin);
                    coinDiameter = Australia5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.Australia10_Coin);
                    coinDiameter = Australia10Diameter;
                    break;
                case 20:
                    bitmap.SetSource(CoinLibrary.Australia20_Coin);
                    coinDiameter = Australia20Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.Australia50_Coin);
                    coinDiameter = Australia50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.Australia100_Coin);
                    coinDiameter = Australia100Diameter;
                    break;
                case 200:
                    bitmap.SetSource(CoinLibrary.Australia200_Coin);
                    coinDiameter = Australia200Diameter;
                    break;
                default:
                    return;
            }

            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };
            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For Australia 20, 28.52 times 3 gives 85.56, which truncates to 85 and
                    // becomes 92 with the margin.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // The stacked layout is built the same way for every country. Only bitmap and
                    // coinDiameter differ.
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    // For Australia 50, 94.5 wide by 113.4 high before truncation, which gives 101
                    // by 120 as a bitmap.
                    coin.Width = three.Width;
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 1, 5, 10, 25, 100 and 200. 50 is not listed, so it returns without drawing.
        /// </summary>
        private void CreateDenominationCanada()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 1:
                    bitmap.SetSource(CoinLibrary.Canada1_Coin);
                    coinDiameter = Canada1Diameter;
                    break;
                case 5:
                    bitmap.SetSource(CoinLibrary.Canada5_Coin);
                    coinDiameter = Canada5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.Canada10_Coin);
                    coinDiameter = Canada10Diameter;
                    break;
                case 25:
                    bitmap.SetSource(CoinLibrary.Canada25_Coin);
                    coinDiameter = Canada25Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.Canada100_Coin);
                    coinDiameter = Canada100Diameter;
                    break;
                case 200:
                    bitmap.SetSource(CoinLibrary.Canada200_Coin);
                    coinDiameter = Canada200Diameter;
                    break;

                default:
                    return;
            }

            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };
            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For Canada 200, 28 times 3 gives 84, so the single picture is 91 by 91.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // The three copies share coinFill. Changing the brush would change all of them
                    // together.
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    // For Canada 200 the canvas is 84 wide and 100.8 high.
                    coin.Width = three.Width;
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // Truncation turns 100.8 into 100, so the Canada 200 stack becomes 91 by 107.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 1, 2, 5, 10, 20, 50, 100 and 200. It is the only builder besides the UK one that
        /// draws a value of 2.
        /// </summary>
        private void CreateDenominationEurope()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 1:
                    bitmap.SetSource(CoinLibrary.Europe1_Coin);
                    coinDiameter = Europe1Diameter;
                    break;
                case 2:
                    bitmap.SetSource(CoinLibrary.Europe2_Coin);
                    coinDiameter = Europe2Diameter;
                    break;
                case 5:
                    bitmap.SetSource(CoinLibrary.Europe5_Coin);
                    coinDiameter = Europe5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.Europe10_Coin);
                    coinDiameter = Europe10Diameter;
                    break;
                case 20:
                    bitmap.SetSource(CoinLibrary.Europe20_Coin);
                    coinDiameter = Europe20Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.Europe50_Coin);
                    coinDiameter = Europe50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.Europe100_Coin);
                    coinDiameter = Europe100Diameter;
                    break;
                case 200:
                    bitmap.SetSource(CoinLibrary.Europe200_Coin);
                    coinDiameter = Europe200Diameter;
                    break;

                default:
                    return;
            }

            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };
            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For Europe 200, 25.75 times 3 gives 77.25, which becomes 84 by 84 after
                    // truncation and margin.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    // For Europe 200 the offsets are about 7.7 and 15.5 from the top.
                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    coin.Width = three.Width;
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // The Europe 200 stack is 77.25 by 92.7 before truncation, so the bitmap is 84 by 99.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 1, 5, 10, 25 and 100 only.
        /// </summary>
        private void CreateDenominationUS()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 1:
                    bitmap.SetSource(CoinLibrary.US1_Coin);
                    coinDiameter = US1Diameter;
                    break;
                case 5:
                    bitmap.SetSource(CoinLibrary.US5_Coin);
                    coinDiameter = US5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.US10_Coin);
                    coinDiameter = US10Diameter;
                    break;
                case 25:
                    bitmap.SetSource(CoinLibrary.US25_Coin);
                    coinDiameter = US25Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.US100_Coin);
                    coinDiameter = US100Diameter;
                    break;

                default:
                    return;
            }

            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };

            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For US 25, 24.26 times 3 gives 72.78, which truncates to 72 and becomes 79
                    // with the margin.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    coin.Width = three.Width;
                    // For US 25 the canvas height is about 87.34.
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // Truncation and margin give a US 25 stack of 79 by 94.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Accepts 1, 2, 5, 10, 20, 50, 100 and 200. This is the same value set as Europe, but
        /// sized from the UK table.
        /// </summary>
        private void CreateDenominationUK()
        {
            var bitmap = new BitmapImage();
            double coinDiameter = 0;
            switch (m_iValue)
            {
                case 1:
                    bitmap.SetSource(CoinLibrary.UK1_Coin);
                    coinDiameter = UK1Diameter;
                    break;
                case 2:
                    bitmap.SetSource(CoinLibrary.UK2_Coin);
                    coinDiameter = UK2Diameter;
                    break;
                case 5:
                    bitmap.SetSource(CoinLibrary.UK5_Coin);
                    coinDiameter = UK5Diameter;
                    break;
                case 10:
                    bitmap.SetSource(CoinLibrary.UK10_Coin);
                    coinDiameter = UK10Diameter;
                    break;
                case 20:
                    bitmap.SetSource(CoinLibrary.UK20_Coin);
                    coinDiameter = UK20Diameter;
                    break;
                case 50:
                    bitmap.SetSource(CoinLibrary.UK50_Coin);
                    coinDiameter = UK50Diameter;
                    break;
                case 100:
                    bitmap.SetSource(CoinLibrary.UK100_Coin);
                    coinDiameter = UK100Diameter;
                    break;
                case 200:
                    bitmap.SetSource(CoinLibrary.UK200_Coin);
                    coinDiameter = UK200Diameter;
                    break;

                default:
                    return;
            }

            Canvas coin = new Canvas();
            ImageBrush coinFill = new ImageBrush { ImageSource = bitmap };

            switch (m_style)
            {
                case DenominationStyle.Single:
                    // For UK 200, 28.40 times 3 gives 85.2 for both dimensions.
                    coin.Width = coinDiameter * DenominationDefaultScale;
                    coin.Height = coinDiameter * DenominationDefaultScale;
                    {
                        Rectangle one = new Rectangle
                        {
                            Fill = coinFill,
                            Effect = new DropShadowEffect(),
                            Width = coin.Width,
                            Height = coin.Height
                        };

                        coin.Children.Add(one);
                    }

                    break;
                case DenominationStyle.Collection:
                    // The UK stack follows the same order and offsets as the other coin builders.
                    Rectangle three = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle two = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    Rectangle one2 = new Rectangle
                    {
                        Width = coinDiameter * DenominationDefaultScale,
                        Height = coinDiameter * DenominationDefaultScale,
                        Fill = coinFill,
                        Effect = new DropShadowEffect()
                    };

                    coin.Children.Add(one2);
                    coin.Children.Add(two);
                    coin.Children.Add(three);

                    Canvas.SetTop(two, .1 * three.Height);
                    Canvas.SetTop(one2, .2 * three.Height);

                    coin.Width = three.Width;
                    // For UK 200 the height is 1.2 times 85.2, which is 102.24.
                    coin.Height = 1.2 * three.Height;

                    break;
            }
            // Truncation and margin give a UK 200 stack of 92 by 109.
            int width = (int)coin.Width + DropShadowOffset;
            int height = (int)coin.Height + DropShadowOffset;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)coin.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Draws the value as that many squares in a grid (Single) or as one larger square
        /// (Collection), then writes the number in the middle. Unlike the coin builders, it uses no
        /// image resource, and its bitmap gets no DropShadowOffset margin.
        /// </summary>
        private void CreateDenominationBlock()
        {
            int maxBlockValue = 100;
            // Values above 100 return here and keep the old picture. Values of 100 or less go on,
            // but only keys of m_blockColors pass the colour lookup below.
            if (m_iValue > maxBlockValue)
            {
                return;
            }

            int columns;
            
            // Multiples of 10 use ten columns, other multiples of 5 use five, and values under 10
            // use one row of that many squares. Worked through the colour keys, 100, 50 and 10 get
            // 10 columns, 25 and 5 get 5, and 1 gets 1.
            if ((m_iValue % 10) == 0)
            {
                columns = 10;
            }
            else if ((m_iValue % 5) == 0)
            {
                columns = 5;
            }
            else if (m_iValue < 10)
            {
                columns = m_iValue;
            }
            else
            {
                columns = 10;
            }
            
            // Ceiling counts a partly filled last row as a full row. With the columns chosen
            // above, 25/5 gives 5 rows, 50/10 gives 5, 100/10 gives 10 and 1/1 gives 1.
            int rows = (int)Math.Ceiling(m_iValue/((double)columns));

            // Side of one square in the Single grid, so a 100 block measures 10 times 30, or 300,
            // on each side.
            double blockDim = 30;

            // Must come after the 100 check. Any value that is not a key throws here, before any
            // drawing starts.
            Color blockColor = m_blockColors[m_iValue];

            // Radial gradient whose origin sits toward the lower right of each shape. It fades
            // from the value's colour at the origin to black at the edge of the 0.8 radius.
            RadialGradientBrush blockBrush = new RadialGradientBrush
                                                 {
                                                     GradientOrigin = new Point(.8, .8),
                                                     Center = new Point(.5, .5),
                                                     RadiusX = .8,
                                                     RadiusY = .8
                                                 };

            GradientStop g1 = new GradientStop {Color = blockColor, Offset = 0};
            GradientStop g2 = new GradientStop {Color = Colors.Black, Offset = 1};

            // The stops are added to one brush that every square shares, so all squares in a
            // picture have identical shading.
            blockBrush.GradientStops.Add(g1);
            blockBrush.GradientStops.Add(g2);

            // Kept as is for the Single style. The Collection case replaces it with a fixed-size
            // canvas.
            Canvas content = new Canvas();
            switch (m_style)
            {
                case DenominationStyle.Single:
                    // Sized from the grid rather than from the value. 25 gives a 150 by 150
                    // canvas, and 50 gives 300 by 150.
                    content.Width = columns*blockDim;
                    content.Height = rows*blockDim;

                    // Fills cells row by row. Index i goes to row i / columns and column i %
                    // columns, so with 5 columns index 7 lands at row 1, column 2, which is left
                    // 60 and top 30.
                    for (int i = 0; i < m_iValue; i++)
                    {
                        int row = i/columns;
                        int column = i%columns;

                        // Each cell is exactly blockDim wide, so neighbouring squares touch. The
                        // corner radius of 3 and the white stroke mark their edges.
                        Rectangle r = new Rectangle
                        {
                            Width = blockDim,
                            Height = blockDim,
                            Fill = blockBrush,
                            RadiusX = 3,
                            RadiusY = 3,
                            Stroke = new SolidColorBrush(Colors.White)
                        };
                        content.Children.Add(r);
                        Canvas.SetLeft(r, column*blockDim);
                        Canvas.SetTop(r, row*blockDim);
                    }
                    break;
                case DenominationStyle.Collection:
                    // One square of 1.8 times blockDim, 54 by 54, for every value. Only the colour
                    // and the text tell values apart in this style.
                    content = new Canvas()
                                  {
                                      Width = 1.8*blockDim,
                                      Height = 1.8*blockDim
                                  };

                    Rectangle block = new Rectangle()
                                          {
                                              Width = content.Width,
                                              Height = content.Height,
                                              Fill = blockBrush,
                                              RadiusX = 3,
                                              RadiusY = 3,
                                              Stroke = new SolidColorBrush(Colors.White)
                                          };
                    content.Children.Add(block);
                    break;
            }

            // Added after the squares, so it is drawn above them. Its own DropShadowEffect sits
            // inside the canvas bounds, because no margin is added for blocks.
            TextBlock valueText = new TextBlock()
                                      {
                                          Text = m_iValue.ToString(),
                                          VerticalAlignment = VerticalAlignment.Center,
                                          HorizontalAlignment = HorizontalAlignment.Center,
                                          FontSize = 25,
                                          FontFamily = new FontFamily("Arial"),
                                          Foreground = new SolidColorBrush(Colors.White),
                                          Effect = new DropShadowEffect()
                                      };

            content.Children.Add(valueText);
            // Centres the text using the estimates from the GetProbableWidth and GetProbableHeight
            // extensions. On the 54 by 54 Collection square the text's centre lands at 27, 27.
            Canvas.SetLeft(valueText, content.Width / 2 - valueText.GetProbableWidth() / 2);
            Canvas.SetTop(valueText, content.Height / 2 - valueText.GetProbableHeight() / 2);


            // No DropShadowOffset is added here, so the bitmap is exactly the grid or square size.
            // A 100 block gives 300 by 300, and the Collection square gives 54 by 54.
            int width = (int)content.Width;
            int height = (int)content.Height;
            m_renderContent.Fill = new ImageBrush { ImageSource = (BitmapSource)content.GetBitmap(width, height) };
            m_renderContent.Width = width;
            m_renderContent.Height = height;
        }

        /// <summary>
        /// Plain read-write flag. Setting it triggers no rebuild and does not change the picture.
        /// </summary>
        public bool InUse
        {
            get { return bInUse; }
            set { bInUse = value; }
        }

        /// <summary>
        /// Sets both factors on the ScaleTransform from the base class. The built bitmap and the
        /// Width and Height of m_renderContent stay as they were.
        /// </summary>
        public void SetScaleTransform(double scaleX, double scaleY)
        {
            ScaleTransform.ScaleX = scaleX;
            ScaleTransform.ScaleY = scaleY;
        }
    }
}
