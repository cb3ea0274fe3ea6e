/*
 * Asset listing material name pairs, each source name paired with a destination name.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MaterialSwap
{
	public string	src_material_ = string.Empty;
	public string	dst_material_ = string.Empty;
}

public class MaterialSwapList : ScriptableObject {
	public MaterialSwap [] material_swap_list_;
}
