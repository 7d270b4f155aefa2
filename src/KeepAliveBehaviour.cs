using UnityEngine;

/// <summary>
/// Adding this component also adds a QCARBehaviour if one is missing.
/// </summary>
[RequireComponent(typeof(QCARBehaviour))]
public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
{}
// class inherits from KeepAliveAbstractBehaviour
// Class implementation details can be found in the AbstractBehaviour script
