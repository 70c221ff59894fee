// Stand-in for AvalonEdit (not served by the NuGet registry here): a plain-text editor on a
// TextBox, and a highlighting registry that keeps the definitions it is given but colours nothing.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A plain-text editor.
    /// </summary>
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            Document = new TextDocument(this);
            AcceptsReturn = true;
            AcceptsTab = true;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        /// <summary>
        /// The text being edited.
        /// </summary>
        public TextDocument Document { get; }

        /// <summary>
        /// The caret's position in the text.
        /// </summary>
        public int CaretOffset
        {
            get => CaretIndex;
            set => CaretIndex = value;
        }
    }

    /// <summary>
    /// The editor's text.
    /// </summary>
    public class TextDocument
    {
        private readonly TextBox _editor;

        public TextDocument(TextBox editor)
        {
            _editor = editor;
        }

        public string Text
        {
            get => _editor.Text;
            set => _editor.Text = value;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    /// <summary>
    /// The registry of highlighting definitions, by name and by file extension.
    /// </summary>
    public class HighlightingManager
    {
        private readonly Dictionary<string, XDocument> _definitions = new Dictionary<string, XDocument>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public void RegisterHighlighting(string name, string[] extensions, XDocument definition)
        {
            _definitions[name] = definition;
            foreach (string extension in extensions)
            {
                _definitions[extension] = definition;
            }
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    /// <summary>
    /// Reads an .xshd highlighting definition.
    /// </summary>
    public static class HighlightingLoader
    {
        public static XDocument Load(XmlReader reader, HighlightingManager manager) => XDocument.Load(reader);
    }
}
