/*
 * Shader pairs: SceneManager gives each material using from_ the to_ shader.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable] public class shaderSwap
{
    public Shader from_;
    public Shader to_;
}

public class ShaderSwapList : ScriptableObject
{	
	public shaderSwap[] shader_swaps_;
}
