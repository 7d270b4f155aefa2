/*
 * Empty concrete subclass of WordAbstractBehaviour that adds no members.
 */
using UnityEngine;


public class WordBehaviour : WordAbstractBehaviour
{
}
