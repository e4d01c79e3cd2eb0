namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Format of text written in the rich text editor. Callers name the type only, no value yet.
    /// </summary>
    public enum RichTextEditorFormatEnum
    {
    }
}
