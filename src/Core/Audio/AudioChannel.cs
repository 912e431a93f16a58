/*
 * Five audio channel identifiers with fixed explicit values from zero to four.
 */
namespace CallaDex.Core.Audio
{
    public enum AudioChannel
    {
        Sfx = 0,
        Bgm = 1,
        Ui = 2,
        Ambience = 3,
        Voice = 4
    }
}
