/*
 * Holds the font names and sizes for graph edges and connectors, defaulting to Calibri 10 and
 * Verdana 7, and raises PropertyChanged from each setter so bound views can refresh.
 */
#region

using System;
using System.ComponentModel;

#endregion

namespace BraroRen.TypograFix {
    [Serializable]
    public class DirectedGraphOptions : INotifyPropertyChanged {
        private string edgeFont;
        private int edgeFontSize;
        private string connectorFont;
        private int connectorFontSize;

        /// <summary>
        /// The edge font is set on its field directly while the other defaults go through setters;
        /// no handler can be attached yet, so nothing is notified either way.
        /// </summary>
        public DirectedGraphOptions() {
            edgeFont = "Calibri";
            EdgeFontSize = 10;

            ConnectorFont = "Verdana";
            ConnectorFontSize = 7;
        }

        protected int ConnectorFontSize {
            get { return connectorFontSize; }
            // Raises the event on every assignment, even when the value is unchanged.
            set {
                connectorFontSize = value;
                OnPropertyChanged("ConnectorFontSize");
            }
        }

        protected string ConnectorFont {
            get { return connectorFont; }
            set {
                connectorFont = value;
                OnPropertyChanged("ConnectorFont");
            }
        }

        public int EdgeFontSize {
            get { return edgeFontSize; }
            set {
                edgeFontSize = value;
                OnPropertyChanged("EdgeFontSize");
            }
        }

        public string EdgeFont {
            get { return edgeFont; }
            set {
                edgeFont = value;
                OnPropertyChanged("EdgeFont");
            }
        }

        protected void OnPropertyChanged(string propertyName) {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
