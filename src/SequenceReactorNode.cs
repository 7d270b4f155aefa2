/*
 * Fires one numbered output trigger ("reactHook0", "reactHook1", …) per react. The trigger is
 * chosen in order, at random with repeats, or at random without repeats, and looping can restart
 * the cycle once all have been used. UpdateHooks grows or shrinks the outputs to match
 * sequenceCount and resets the selection state. It runs in SetupHooks, Init and RefreshHooks; in
 * Init and RefreshHooks it is followed by CheckRequirements, which requires each output below
 * sequenceCount. The selection state is not serialized, so it restarts whenever the hooks are
 * rebuilt.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SequenceReactorNode : BehaviorNode, iReactorNode, iDynamicHooks
{
    [JsonIgnore]
    private const int DEFAULT_SEQUENCE_COUNT = 1;
    [JsonIgnore]
    private const int RESET_SEQUENCE_INDEX = -1;
    [JsonIgnore]
    private const string TRIGGER_HOOK_NAME = "reactHook";
    [JsonIgnore]
    private const string LINK_ERROR = "Cannot delete links";
    [JsonIgnore]
    private const string REFRESH_HOOKS = "RefreshHooks";
    [JsonIgnore]
    private const string LOOP_LOG = "Reseting sequenceIndex to 0 and recycling through the output triggers";

    public bool shouldRandom;
    public bool shouldRepeatRandom;
    public bool shouldLoop;
    /// <summary>
    /// Serialized number of output triggers.
    /// </summary>
    public int sequenceCount = 3;

    /// <summary>
    /// Output indices not yet fired in the current no-repeat round. Random picks index into this
    /// list, not into outputs directly.
    /// </summary>
    [JsonIgnore]
    private List<int> notSelectedInRandomProcess = new List<int>();
    /// <summary>
    /// Output indices already fired in the current round.
    /// </summary>
    [JsonIgnore]
    private List<int> selectedInRandomProcess = new List<int>();
    /// <summary>
    /// Seeded from the clock ticks cast to int, so the order differs between runs.
    /// </summary>
    [JsonIgnore]
    private System.Random r = new System.Random((int) DateTime.Now.Ticks);

    /// <summary>
    /// Holds a list position during a random pick, then an output index by the time React fires.
    /// </summary>
    [JsonIgnore]
    private int currentSequenceIndex = RESET_SEQUENCE_INDEX;

    public SequenceReactorNode() : base() {
    }

    void iDynamicHooks.RefreshHooks() {
        Debug.LogWarning(REFRESH_HOOKS);
        UpdateHooks(sequenceCount);
        CheckRequirements();
    }

    public override void Init(BehaviorTreeBase tree) {
        base.Init(tree);
        UpdateHooks(sequenceCount);
        CheckRequirements();
    }

    protected override void SetupHooks() {
        base.SetupHooks();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
        UpdateHooks(sequenceCount);
    }

    private bool UpdateHooks(int seqCount) {
        // outputs.Count serves as the current trigger count. Growing adds any missing names from 0
        // to seqCount-1, so existing hooks and links are kept. Example: going from 3 to 5 adds
        // reactHook3 and reactHook4.
        if (seqCount >= outputs.Count) {   //create more
            for (int i = 0; i < seqCount; i++) {
                if (!outputs.ContainsKey(TRIGGER_HOOK_NAME + i)) {
                    outputs.Add(TRIGGER_HOOK_NAME + i, new TriggerHook(this));
                }
            }
        }
        else {   //destroy some
            // Example: seqCount 0 resets sequenceCount to 1 and returns false without touching any
            // hook.
            if (seqCount < DEFAULT_SEQUENCE_COUNT) {
                Debug.LogError(LINK_ERROR);
                sequenceCount = DEFAULT_SEQUENCE_COUNT;
                return false;
            }

            int numConnections = 0;

            // Example: shrinking from 5 to 3 checks reactHook3 and reactHook4 for links.
            for (int i = seqCount; i < outputs.Count; i++) {
                if (outputs.ContainsKey(TRIGGER_HOOK_NAME + i) && ((outputs[TRIGGER_HOOK_NAME + i] as TriggerHook).GetHook() != null)) {
                    numConnections++;
                }
            }
            // Refuses to shrink when any output at or above the new count is linked.
            if (numConnections > 0) {
                Debug.LogError(LINK_ERROR);

                return false;
            }

            // Walks down from the highest index and removes unlinked triggers until the count
            // reaches seqCount.
            for (int i = outputs.Count - 1; i >= seqCount && outputs.Count > seqCount; i--) {
                if (outputs.ContainsKey(TRIGGER_HOOK_NAME + i) && ((outputs[TRIGGER_HOOK_NAME + i] as TriggerHook).GetHook() == null)) {
                    outputs.Remove(TRIGGER_HOOK_NAME + i);
                }
            }
        }
        // Each successful update resets the random lists and the index, so a running sequence
        // starts over.
        ResetRandomLists();

        return true;
    }

    public override void CheckRequirements() {
        inputs["react"].hookState = HookState.Required;
        for (int i = 0; i < sequenceCount; i++) {
            // Only outputs below sequenceCount are marked required here.
            outputs[TRIGGER_HOOK_NAME + i].hookState = HookState.Required;
        }
        base.CheckRequirements();
    }

    private void ResetRandomLists() {
        selectedInRandomProcess.Clear();
        notSelectedInRandomProcess.Clear();
        // One entry per output, 0 through outputs.Count-1.
        for (int i = 0; i < outputs.Count; i++) {
            notSelectedInRandomProcess.Add(i);
        }
        currentSequenceIndex = RESET_SEQUENCE_INDEX;
    }

    private void DoRepeatRandomSelect() {
        //had gone through all available reactions in this loop, randomly select from amongst all available reactions
        if (selectedInRandomProcess.Count >= outputs.Count && shouldLoop) {
            currentSequenceIndex = r.Next(0, outputs.Count);
        }
        else if (selectedInRandomProcess.Count < outputs.Count) {    //still reactions to cycle to
            currentSequenceIndex = r.Next(0, outputs.Count);
        }
        Debug.Log(string.Format("RandomRepeat reaction index: {0} out of count: {1}", currentSequenceIndex, sequenceCount));
    }

    private void DoRandomWithoutRepeatSelect() {
        //still reactions to cycle to
        if (notSelectedInRandomProcess.Count > 0) {
            // Picks a position in the unused list; AddToSelectedListAndRemoveFromNotSelectedList
            // converts it to the output index stored there.
            currentSequenceIndex = r.Next(0, notSelectedInRandomProcess.Count);
        }
        //had gone through all available reactions in this loop, restart cycling through all triggers
        else if (notSelectedInRandomProcess.Count <= 0 && shouldLoop) {
            // Refills the list with every output index to start a new round before picking.
            ResetRandomLists();
            currentSequenceIndex = r.Next(0, notSelectedInRandomProcess.Count);
        }
        Debug.Log(string.Format("RandomNoRepeat reaction index: {0} out of count: {1}", currentSequenceIndex, sequenceCount));
    }

    private void AddToSelectedListAndRemoveFromNotSelectedList() {

        // Positions outside the list leave the index unchanged.
        if (currentSequenceIndex >= 0 && currentSequenceIndex < notSelectedInRandomProcess.Count) {
            // Example: with the unused list [0, 2] and position 1, output 2 is recorded as used,
            // the list becomes [0], and output 2 fires.
            int oldSequenceIndex = notSelectedInRandomProcess[currentSequenceIndex];
            if (!selectedInRandomProcess.Contains(notSelectedInRandomProcess[currentSequenceIndex])) {
                selectedInRandomProcess.Add(notSelectedInRandomProcess[currentSequenceIndex]);
            }
            if (currentSequenceIndex < notSelectedInRandomProcess.Count) {
                notSelectedInRandomProcess.RemoveAt(currentSequenceIndex);
            }

            currentSequenceIndex = oldSequenceIndex;
        }
    }

    private void DoSequentialSelect() {
        // Example with 3 outputs and looping: the index runs -1, 0, 1, 2, and the fourth call
        // reaches 3, which wraps to 0. Without looping it keeps rising past the end and nothing
        // more fires.
        currentSequenceIndex++;
        Debug.Log(string.Format("Sequence reaction index: {0} out of count: {1}", currentSequenceIndex, sequenceCount));
        if (currentSequenceIndex >= outputs.Count && shouldLoop) {
            currentSequenceIndex = 0;
            Debug.Log(LOOP_LOG);
        }
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        //shouldRandom == true and shouldRepeatRandom == true implies random with repeats
        //shouldRandom == true and shouldRepeatRandom == false implies random with no repeat
        //shouldRandom == false implies plain ole' sequential
        if (shouldRandom) {
            // Random modes start each pick from -1, so an unsuccessful pick fires nothing.
            currentSequenceIndex = RESET_SEQUENCE_INDEX;

            if (shouldRepeatRandom) {   //random, can repeat
                DoRepeatRandomSelect();
            }
            else {  //random, no repeats
                DoRandomWithoutRepeatSelect();
            }
            AddToSelectedListAndRemoveFromNotSelectedList();
        }
        else {  //sequential, no repeat, looping might be true
            DoSequentialSelect();
        }


        // The bounds check makes -1 or an index past the end a silent no-op.
        if (currentSequenceIndex >= 0 && currentSequenceIndex < outputs.Count) {
            Debug.Log(string.Format("Sequence reaction index selected: {0}", currentSequenceIndex));

            (outputs[TRIGGER_HOOK_NAME + currentSequenceIndex] as TriggerHook).Fire();
        }
    }
}
