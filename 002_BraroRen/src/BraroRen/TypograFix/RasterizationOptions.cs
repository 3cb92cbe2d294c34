/*
 * Holds two font name and size pairs for rasterization, starting from fixed defaults, and raises
 * PropertyChanged with the property's name whenever a setter runs, so bound views can refresh.
 */
using System;
using System.ComponentModel;

namespace BraroRen.TypograFix
{
  [Serializable]
  public class RasterizationOptions : INotifyPropertyChanged
  {
    private string secondaryFont;
    private int secondaryFontSize;
    private string primaryFont;
    private int primaryFontSize;


    /// <summary>
    /// Defaults are Verdana 10 for the primary font and Calibri 7 for the secondary font.
    /// </summary>
    public RasterizationOptions()
    {
      primaryFont = "Verdana";
      primaryFontSize = 10;
      secondaryFont = "Calibri";
      secondaryFontSize = 7;
    }

    public int PrimaryFontSize {
      get { return primaryFontSize; }
      set {
        // Setters store any value as given and notify even when the new value equals the old one.
        primaryFontSize = value;
        OnPropertyChanged("PrimaryFontSize");
      }
    }

    public string PrimaryFont {
      get { return primaryFont; }
      set {
        primaryFont = value;
        OnPropertyChanged("PrimaryFont");
      }
    }

    public int SecondaryFontSize {
      get { return secondaryFontSize; }
      set {
        secondaryFontSize = value;
        OnPropertyChanged("SecondaryFontSize");
      }
    }

    public string SecondaryFont {
      get { return secondaryFont; }
      set {
        secondaryFont = value;
        OnPropertyChanged("SecondaryFont");
      }
    }

    protected void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate to a local means the null check and the call see the same value if a
      // handler unsubscribes in between.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
    public event PropertyChangedEventHandler PropertyChanged;
  }
}
