/*
 * Sets None to zero, then Front and Back; Total is three, the number of states.
 */
using UnityEngine;

namespace UI.Cards.Element
{
    public enum CardState
    {
        None  = 0,
        Front = 1,
        Back  = 2,
        Total = 3
    }
}
