/*
 * Sound playback events, where Start is 0 and None comes last, not first.
 */
namespace SelneRa
{
    public enum SoundEvent
    {
        Start,
        End,
        None
    }
}
