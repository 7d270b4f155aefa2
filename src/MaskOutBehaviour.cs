using UnityEngine;

/// <summary>
///   <para>A Mask Out Behaviour.</para>
/// </summary>
public class MaskOutBehaviour : MaskOutAbstractBehaviour
{
    private void Start()
    {
        // Outside a QCAR-enabled runtime the original materials stay.
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            int length = base.renderer.materials.Length;
            // One slot gets the mask directly; otherwise every slot is replaced, so no original
            // material shows.
            if (length == 1)
            {
                base.renderer.sharedMaterial = this.maskMaterial;
            }
            else
            {
                Material[] materials = new Material[length];
                for (int i = 0; i < length; i++)
                {
                    materials[i] = this.maskMaterial;
                }
                base.renderer.sharedMaterials = materials;
            }
        }
    }
}
// class inherits from MaskOutAbstractBehaviour
// Class implementation details can be found in the AbstractBehaviour script
