/*
 * Concrete component with an empty body over ChapterReadyTriggerImpl.
 */
using UnityEngine;

public class ChapterReadyTrigger : ChapterReadyTriggerImpl, iCoreBehavior {}
