/*
 * Shows a sequence of background images listed in config.xml and steps through them forward and
 * back via INavigable. Once the control is loaded, it reads the config, collects instruction text
 * and audio and the background paths, plays the instructions through TableManager, then loads the
 * background at the current index. Each load increments a shared request counter, so only the
 * latest image callback takes effect. Stepping past the last path gives a plain black background,
 * and a failed image load gives a green one.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using mivaVel.Content;
using mivaVel.Table;
using mivaVel.Resources;
using mivaVel.Preview;
using System.Windows;
using mivaVel.Overlay;

namespace Paint
{
	public class PaintManager : Canvas, INavigable
	{
		private const string CONFIG_FILE = "config.xml";
		private const string TABLE_APPLICATION = "TableApplication";
		private const string INSTRUCTIONS = "Instructions";
		private const string AUDIO_MODE = "audioMode";
		private const string AUDIO_CONTENT = "audioContent";
		private const string BACKGROUNDS = "Backgrounds";
		private const string PATH = "Path";

		private List<string> m_Backgrounds;
		/// <summary>
		/// Index into m_Backgrounds, ranging from 0 to Count; the value Count means one past the
		/// last path and selects the black background.
		/// </summary>
		private int m_CurrentBackground;
		/// <summary>
		/// Incremented on every LoadActivity call; each image callback compares its captured value
		/// with this one to drop stale loads.
		/// </summary>
		private int m_BackgroundRequest;
		private string m_InstructionsText;
		private AudioMode m_InstructionsAudioMode;
		private string m_InstructionsAudioContent;

		public PaintManager()
		{
			m_Backgrounds = new List<string>();
			m_CurrentBackground = 0;
			this.Loaded += new RoutedEventHandler( PaintManager_Loaded );
		}

		/// <summary>
		/// The config is requested only after the control is loaded, and the result arrives later
		/// in Content_Loaded.
		/// </summary>
		private void PaintManager_Loaded( object sender, RoutedEventArgs e )
		{
			ContentManager cm = new ContentManager();
			cm.Loaded += new ContentEventHandler( Content_Loaded );
			cm.LoadXml( CONFIG_FILE );
		}

		private void Content_Loaded( object sender, ContentEventArgs e )
		{
			XDocument config = e.Content as XDocument;

			// Content that is missing or not XML, or that has no TableApplication root, leaves the
			// control blank: no instructions and no background.
			if ( config == null )
				return;

			XElement tableApp = config.Element( TABLE_APPLICATION );

			if ( tableApp == null )
				return;

			//Check for instructions.
			XElement instructions = tableApp.Element( INSTRUCTIONS );

			// An empty element leaves m_InstructionsText null, which later counts as having no
			// text.
			if ( instructions != null )
			{
				//Get text if available.
				if ( instructions.Value.Length > 0 )
					m_InstructionsText = instructions.Value;

				//Get audio mode if available.
				XAttribute audioMode = instructions.Attribute( AUDIO_MODE );

				if ( audioMode != null )
				{
					// Parsed ignoring case; audio content is read only when the mode attribute
					// exists.
					m_InstructionsAudioMode = (AudioMode)System.Enum.Parse( typeof( AudioMode ), audioMode.Value, true );
					XAttribute audioContent = instructions.Attribute( AUDIO_CONTENT );
					
					//Get audio content if available.
					if ( audioContent != null )
						m_InstructionsAudioContent = audioContent.Value;
				}
			}

			XElement backgrounds = tableApp.Element( BACKGROUNDS );

			// Without a Backgrounds element the method returns here, so neither the instructions
			// nor any background are shown.
			if ( backgrounds == null )
				return;

			//Load each background path.
			foreach ( XElement background in backgrounds.Elements() )
			{
				// Child elements without a Path attribute are skipped, so indexes count only the
				// paths that were kept.
				XAttribute path = background.Attribute( PATH );
				if ( path != null )
					m_Backgrounds.Add( path.Value );
			}

			//Display instructions on the table.
			if ( m_InstructionsAudioMode != AudioMode.None || m_InstructionsText != null )
				TableManager.PlayInstruction( m_InstructionsText, m_InstructionsAudioMode, m_InstructionsAudioContent );
			
			// Starts at index 0, which the constructor sets.
			LoadActivity();
		}

		private void LoadActivity()
		{
			// Incremented in the black case too, so an image load still in flight is ignored after
			// navigating to the end.
			int request = ++m_BackgroundRequest;

			//Load a solid black background if all backgrounds are loaded.
			if ( m_Backgrounds.Count == m_CurrentBackground )
			{
				this.Background = new SolidColorBrush( Colors.Black );
			}
			else
			{
				//Load background and listen for callback.
				ContentManager cm = new ContentManager();
				// The lambda captures this call's request number: if requests 4 and 5 start in
				// quick succession, only the load tagged 5 reaches Background_Loaded.
				cm.Loaded += new ContentEventHandler( ( s, args ) =>
				{
					if ( request == m_BackgroundRequest )
						Background_Loaded( s, args );
				} );
				cm.LoadImage( m_Backgrounds[m_CurrentBackground] );
			}
		}

		public void LoadNextActivity()
		{
			m_CurrentBackground++;

			// Clamped to Count, the black slot: with 3 paths, index 2 steps to 3 (black), and a
			// further step stays at 3.
			if ( m_CurrentBackground > m_Backgrounds.Count )
				m_CurrentBackground = m_Backgrounds.Count;

			LoadActivity();
		}

		public void LoadPreviousActivity()
		{
			m_CurrentBackground--;

			// Clamped to the first path; from the black slot at Count, one step back returns to
			// the last image.
			if ( m_CurrentBackground < 0 )
				m_CurrentBackground = 0;

			LoadActivity();
		}

		/// <summary>
		/// Each load makes its own ContentManager; only the most recent request reaches this
		/// handler, so a slow earlier load does not replace a newer background.
		/// </summary>
		private void Background_Loaded( object sender, ContentEventArgs e )
		{
			BitmapImage bi = e.Content as BitmapImage;

			//Load the background image if successful.
			if ( bi == null )
			{
				//Load green background image.
				BitmapImage bi2 = new BitmapImage( ImageLibrary.Backgrounds.Green );
				ImageBrush ib = new ImageBrush();
				ib.ImageSource = bi2;
				this.Background = ib;
			}
			else
			{
				//Load successful background.
				ImageBrush ib = new ImageBrush();
				ib.ImageSource = bi;
				// Stretch is set only for loaded images: Uniform keeps the aspect ratio when the
				// table scales, otherwise Fill is used.
				ib.Stretch = TableManager.StretchOrScale == TableManager.DisplayType.Scale ? Stretch.Uniform : Stretch.Fill;
				this.Background = ib;
			}
		}

		#region INavigable members

		/// <summary>
		/// Both directions are always reported as supported; the clamps in LoadNextActivity and
		/// LoadPreviousActivity keep the index in range at either end.
		/// </summary>
		public bool IsNextQuestionSupported
		{
			get
			{
				return true;
			}
		}

		public bool IsPrevQuestionSupported
		{
			get
			{
				return true;
			}
		}

		public void NextQuestion()
		{
			LoadNextActivity();
		}

		public void PrevQuestion()
		{
			LoadPreviousActivity();
		}

		#endregion

	}
}
