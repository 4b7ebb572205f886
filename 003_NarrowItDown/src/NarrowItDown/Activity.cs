/*
 * Builds an activity description from an XML element: Activity.Load reads the activity's
 * attributes, its bank words and a list of Card elements, and hands each card to CardData.Load. A
 * missing required piece makes Load return null rather than a partly filled object. The required
 * pieces are the name, the image, the tries, the Cards element, at least one Card, and every card
 * loading. After the cards are read, each card's label, file name, audio mode and audio content
 * are copied into four parallel arrays, so index i means the same card in every accessor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System;
using System.Windows;
using mivaVel;

using mivaVel.Overlay;
using System.IO;

namespace NarrowItDown {
  public class Activity {
    //used names
    private const string kName = "ActivityName";
    private const string kBankWords = "BankWords";
    private const string kWord = "Word";
    private const string kTries = "Tries";
    private const string kCards = "Cards";
    private const string kCard = "Card";
    private const string kBackground = "Background";
    private const string kActivityImage = "ActivityImage";

    private const string kAudioMode = "audioMode";
    private const string kAudioContent = "audioContent";

    //some constants
    private const int kMinTries = 1; //Minimum number of guesses
    /// <summary>
    /// Load rejects a Tries value outside kMinTries..kMaxTries inclusive, e.g. 0 or 100 make it
    /// return null.
    /// </summary>
    private const int kMaxTries = 99; //Maximum number of guesses

    /// <summary>
    /// One card's picture file, label, its own bank words and audio settings, filled only through
    /// Load.
    /// </summary>
    public class CardData {
      private const string kFile = "File";
      private const string kLabel = "Label";
      private const string kBankWords = "BankWords";
      private const string kWord = "Word";
      private const string kAudioMode = "audioMode";
      private const string kAudioContent = "audioContent";

      private string m_file; //File name of the picture
      private string m_label; //The label
      private string[] m_bankWords; //words' strings that appear in the bank
      private AudioMode m_audioMode;
      private string m_audioContent;

      public string Label { get { return m_label; } }
      public string FName { get { return m_file; } }
      public AudioMode AudioMode { get { return m_audioMode; } }
      public string AudioContent { get { return m_audioContent; } }

      /// <summary>
      /// Returns null only when the card has neither a File element with text nor a Label element.
      /// An empty Label still counts as present, so such a card loads but reports IsEmpty.
      /// Enum.Parse ignores case and throws for a name that is not an AudioMode member.
      /// </summary>
      public static CardData Load(XElement card) {
        var newCardData = new CardData();

        var audioModeAttribute = card.Attribute(kAudioMode);
        if (audioModeAttribute != null) {
          newCardData.m_audioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioModeAttribute.Value, true);

          // audioContent is read only when audioMode is present; without audioMode both keep their
          // defaults (the enum's zero value and null).
          if (card.Attribute(kAudioContent) != null) {
            newCardData.m_audioContent = card.Attribute(kAudioContent).Value;
          }
        }

        var fileElement = card.Element(kFile);
        // An empty File element is treated as missing, so m_file stays null rather than becoming
        // an empty string.
        if (fileElement != null && fileElement.Value != string.Empty)
          newCardData.m_file = fileElement.Value;
        var labelElement = card.Element(kLabel);
        if (labelElement != null)
          newCardData.m_label = labelElement.Value;
        if (newCardData.m_file == null && newCardData.m_label == null)
          return null;
        //parse the bank words for this card (optional)
        var bankWordsElement = card.Element(kBankWords);
        // Start from an empty array so m_bankWords is never left null when the card has no
        // BankWords element.
        newCardData.m_bankWords = new string[0];
        if (bankWordsElement != null) {
          var wordList = bankWordsElement.Elements(kWord);
          // Sized from Count() and then filled by enumerating the same query again, in document
          // order.
          newCardData.m_bankWords = new string[wordList.Count()];
          int i = 0;
          foreach (var w in wordList) {
            newCardData.m_bankWords[i] = w.Value;
            i++;
          }
        }

        return newCardData;
      }

      /// <summary>
      /// True when the card has neither a usable label nor a picture; Activity.Load drops such
      /// cards instead of failing.
      /// </summary>
      public bool IsEmpty {
        get {
          return String.IsNullOrEmpty(Label) && String.IsNullOrEmpty(FName);
        }
      }
    }

    //internal variables
    private string m_name; //Activity name
    private int m_tries; //Number of tries
    private string[] m_bankWords; //List of words that appear in the bank
    private CardData[] m_cards; //Card data that appears on cards
    /// <summary>
    /// m_labels, m_fNames, m_modes and m_contents run parallel to m_cards: entry i of each comes
    /// from card i.
    /// </summary>
    private string[] m_labels; //labels
    private string[] m_fNames; //file names
    private string m_background; //background file name or maybe an URL
    private string m_activityImage;

    private AudioMode m_audioMode;
    private string m_audioContent;

    private AudioMode[] m_modes; //audio modes per card
    private string[] m_contents; //content files per card

    // accessor
    public string Name { get { return m_name; } }
    public string[] BankWords { get { return m_bankWords; } }
    public string[] Labels { get { return m_labels; } }
    public string[] FNames { get { return m_fNames; } }
    public int NumOfTries { get { return m_tries; } }
    public string Background { get { return m_background; } }
    public string ActivityImage { get { return m_activityImage; } }
    public AudioMode AudioMode { get { return m_audioMode; } }
    public string AudioContent { get { return m_audioContent; } }
    public AudioMode[] Modes { get { return m_modes; } }
    public string[] Contents { get { return m_contents; } }

    /// <summary>
    /// Reports missing required data by returning null, but malformed values still throw, e.g.
    /// int.Parse on a non-numeric Tries or Enum.Parse on an unknown audioMode.
    /// </summary>
    public static Activity Load(XElement activity) {
      //attempt to parse the activity name
      var newActivity = new Activity();
      XAttribute actName = activity.Attribute(kName);
      if (actName == null) {
        return null;
      }
      newActivity.m_name = actName.Value;

      // parse the background kBackground
      XAttribute background = activity.Attribute(kBackground);
      // Background is optional and stays null when absent, unlike ActivityImage, whose absence
      // rejects the activity.
      if (background != null)
        newActivity.m_background = background.Value;

      //parse the activity kActivityImage
      {
        XAttribute imageName = activity.Attribute(kActivityImage);
        if (imageName == null) {
          return null;
        }
        newActivity.m_activityImage = imageName.Value;
      }

      //attempt to parse number of tries
      {
        XAttribute tries = activity.Attribute(kTries);
        if (tries == null) {
          return null;
        }
        // int.Parse throws FormatException for text such as "three"; the range check below only
        // ever sees a parsed number.
        newActivity.m_tries = int.Parse(tries.Value);
      }
      //check the number of tries
      if (newActivity.m_tries < kMinTries || newActivity.m_tries > kMaxTries) {
        return null;
      }

      newActivity.m_bankWords = new string[0];
      XElement bankWordsElement = activity.Element(kBankWords);
      //see if we have bank words available
      if (bankWordsElement != null) {
        var wordList = bankWordsElement.Elements(kWord);
        //throw words are to the string array
        newActivity.m_bankWords = new string[wordList.Count()];
        int i = 0;
        foreach (var w in wordList) {
          newActivity.m_bankWords[i] = w.Value;
          i++;
        }
      }

      {
        var audioModeAttribute = activity.Attribute(kAudioMode);
        if (audioModeAttribute != null) {
          newActivity.m_audioMode = (AudioMode)Enum.Parse(typeof(AudioMode), audioModeAttribute.Value, true);

          if (activity.Attribute(kAudioContent) != null) {
            newActivity.m_audioContent = activity.Attribute(kAudioContent).Value;
          }
        }
      }
      //parse the CardData
      {
        XElement cardsElement = activity.Element(kCards);
        if (cardsElement == null) {
          return null;
        }
        var cards = cardsElement.Elements(kCard);
        // A Cards element with no Card children is rejected.
        if (cards.Count() == 0) {
          return null;
        }

        List<CardData> cardsData = new List<CardData>();

        foreach (var c in cards) {
          // One unloadable card rejects the whole activity, while a loaded but empty card is only
          // skipped; if every card is empty the activity still loads, with zero-length card
          // arrays.
          CardData cd = CardData.Load(c);
          if (cd == null) {
            return null;
          }
          if (!cd.IsEmpty) {
            cardsData.Add(cd);
          }
        }
        newActivity.m_cards = cardsData.ToArray();
        newActivity.m_labels = new string[newActivity.m_cards.Length];
        newActivity.m_fNames = new string[newActivity.m_cards.Length];
        newActivity.m_modes = new AudioMode[newActivity.m_cards.Length];
        newActivity.m_contents = new string[newActivity.m_cards.Length];

        for (int i = 0; i < newActivity.m_cards.Length; i++) {
          newActivity.m_labels[i] = newActivity.m_cards[i].Label;
          newActivity.m_fNames[i] = newActivity.m_cards[i].FName;
          newActivity.m_modes[i] = newActivity.m_cards[i].AudioMode;
          newActivity.m_contents[i] = newActivity.m_cards[i].AudioContent;
        }
      }

      return newActivity;
    }
  }
}
