using UnityEngine;

// The shared materials of the reel tiles' highlights and of plain sprites, loaded once from Resources.
public class MaterialMan
{
	static MaterialMan _inst;

	public static MaterialMan Instance()
	{
		if (_inst == null)
			_inst = new MaterialMan();
		return _inst;
	}

	public Material WhiteShader = Resources.Load<Material>("Materials/WhiteShader");
	public Material RredShader = Resources.Load<Material>("Materials/RedShader");
	public Material YellowShader = Resources.Load<Material>("Materials/YellowShader");
	public Material DefalutMaterial = Resources.Load<Material>("Materials/Default");
}
