/*
 * Exposes three video URL strings, one for each source, plus the experience the card belongs to.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace UI.Cards
{
    public interface IVideoCard
    {
        string VideoURL    { get; }
        string YoutubeURL  { get; }
        string VimeoURL    { get; }
        AExperience Experience { get; }
    }

}
