/// <summary>
/// Receives one string of text input per call.
/// </summary>
public interface ITextInputReceiver
{
    void TextInput(string text);
}
