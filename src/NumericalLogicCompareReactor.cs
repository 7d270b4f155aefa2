/*
 * Concrete component with an empty body over NumericalLogicCompareReactorImpl.
 */
using UnityEngine;

public class NumericalLogicCompareReactor : NumericalLogicCompareReactorImpl, iCoreBehavior {}
