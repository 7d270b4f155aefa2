using UnityEngine;

/// <summary>
///   <para>Implementation of MultiTargetBehaviour.</para>
/// </summary>
public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
{}
// class inherits from MultiTargetAbstractBehaviour
// Class implementation details can be found in the AbstractBehaviour script
