/*
 * Concrete component with an empty body over NumericalLogicModifyReactorImpl.
 */
using UnityEngine;

public class NumericalLogicModifyReactor : NumericalLogicModifyReactorImpl, iCoreBehavior {}
