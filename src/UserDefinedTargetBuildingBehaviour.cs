using UnityEngine;

/// <summary>
///   <para>Behaviour for user defined target builder.</para>
/// </summary>
public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
{}
// class inherits from UserDefinedTargetBuildingAbstractBehaviour
// 	Class implementation details can be found in the AbstractBehaviour script
