/*
 * When fired, copies the color picker's target material and puts the copy on this renderer, either
 * as its only material or in every material slot.
 */
using UnityEngine;

public abstract class InheritColorPickerMaterialReactorImpl : FireReactorBase
{
    public ColorPickerBehaviorImpl colorPicker;
    public bool applyToAllMaterials = false;
    private Material currentMat;
    private Material[] intMaterials;

    public override void Fire()
    {
        this.ApplyMaterial();
    }

    private void ApplyMaterial()
    {
        //change material
        currentMat = new Material(this.colorPicker.targetMaterial);
        if (!this.applyToAllMaterials)
        {
            this.renderer.material = currentMat;
        }
        else
        {
            // Every slot gets the same copy, and the slot count stays as it was.
            intMaterials = new Material[this.renderer.materials.Length];
            for (int i = 0; i < this.intMaterials.Length; i++)
                this.intMaterials[i] = currentMat;
            this.renderer.materials = this.intMaterials;
        }
    }
}
