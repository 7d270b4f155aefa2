/*
 * On start, replaces each shared material's shader with the one that Shader.Find returns for that
 * shader's own name.
 */
using UnityEngine;

public class ApplyShader : MonoBehaviour {
	
	private Material[] thisMaterial;
	private string[] shaders;
	
	private void Start(){
		thisMaterial = this.renderer.sharedMaterials;
		shaders = new string[thisMaterial.Length];
		for(int i = 0; i < thisMaterial.Length; i++){
			shaders[i] = thisMaterial[i].shader.name; 
		}
		for(int i = 0; i < thisMaterial.Length; i++){
			thisMaterial[i].shader = Shader.Find(shaders[i]);
		}
	}
}
