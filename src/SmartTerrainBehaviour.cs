/*
 * Adds no members; all behaviour comes from SmartTerrainAbstractBehaviour.
 */
using UnityEngine;

public class SmartTerrainBehaviour : SmartTerrainAbstractBehaviour
{
	
}
