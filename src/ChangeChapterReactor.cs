/*
 * Concrete component with an empty body over ChangeChapterReactorImpl.
 */
using UnityEngine;

public class ChangeChapterReactor : ChangeChapterReactorImpl, iCoreBehavior {}
