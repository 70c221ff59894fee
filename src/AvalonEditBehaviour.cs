/*
 * Bridges an AvalonEdit TextEditor and a bindable string, so that a view model can bind the
 * editor's text two-way through SourceText. Edits in the editor flow out through
 * AssociatedObjectOnTextChanged, which copies the document text into SourceText. Changes to
 * SourceText flow back in through the static PropertyChangedCallback, which replaces the document
 * text and tries to keep the caret where it was. The TextChanged handler is hooked only between
 * OnAttached and OnDetaching, so editor edits reach the binding only while the behaviour is
 * attached.
 */
using ICSharpCode.AvalonEdit;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;

namespace MissionEditor
{
    /// <summary>
    /// AvalonEdit行为，用于Binding
    /// </summary>
    public sealed class AvalonEditBehaviour : Behavior<TextEditor>
    {
        /// <summary>
        /// 文本来源
        /// </summary>
        public static readonly DependencyProperty SourceTextProperty = DependencyProperty.Register("SourceText", typeof(string), typeof(AvalonEditBehaviour), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropertyChangedCallback));

        /// <summary>
        /// 文本来源
        /// </summary>
        public string SourceText
        {
            get => (string)GetValue(SourceTextProperty);
            set => SetValue(SourceTextProperty, value);
        }

        /// <summary>
        /// 绑定时
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                // Hooking the handler here ties the editor-to-property direction to the attachment
                // lifetime; OnDetaching removes the same handler.
                this.AssociatedObject.TextChanged += AssociatedObjectOnTextChanged;
            }
        }

        /// <summary>
        /// 解除绑定时
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                // Removing the handler keeps a detached behaviour from still writing editor text
                // into SourceText.
                this.AssociatedObject.TextChanged -= AssociatedObjectOnTextChanged;
            }
        }

        /// <summary>
        /// 文本改变后的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void AssociatedObjectOnTextChanged(object sender, EventArgs eventArgs)
        {
            TextEditor textEditor = sender as TextEditor;
            if (textEditor == null)
            {
                return;
            }
            if (textEditor.Document != null)
            {
                // Writing SourceText runs PropertyChangedCallback only when the text differs from
                // the old value; that callback writes the same text back into the document, and a
                // further equal write is not passed on by the dependency property system, so the
                // round trip stops there.
                SourceText = textEditor.Document.Text;
            }
        }

        /// <summary>
        /// 属性改变后的行为
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            AvalonEditBehaviour avalonEditBehaviour = dependencyObject as AvalonEditBehaviour;
            if (avalonEditBehaviour == null)
            {
                return;
            }
            TextEditor textEditor = avalonEditBehaviour.AssociatedObject;
            // When the behaviour is not attached yet or the editor has no document, the new value
            // stays only in the property and is not pushed into the editor.
            if (textEditor?.Document == null)
            {
                return;
            }
            try
            {
                // Replacing the whole Document.Text moves the caret, so the old offset is saved
                // and restored afterwards.
                var caretOffset = textEditor.CaretOffset;
                // A null new value empties the editor.
                textEditor.Document.Text = dependencyPropertyChangedEventArgs.NewValue?.ToString() ?? string.Empty;
                textEditor.CaretOffset = caretOffset;
            }
            catch
            {
                // Any exception from replacing the text or restoring the saved offset is
                // swallowed, and the caret is put at offset 0, the start of the document.
                textEditor.CaretOffset = 0;
            }

        }
    }
}
