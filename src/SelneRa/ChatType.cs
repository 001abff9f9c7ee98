/*
 * Chat message kinds: Emoji (0) or ChatText (1).
 */
namespace SelneRa
{
    public enum ChatType
    {
        Emoji,
        ChatText
    }
}
