/*
 * Draws texture through mat into rt using the current cutout range each time Range is set, then
 * re-enables the Mask so that it refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIを対象にフェードを行う
/// </summary>
[RequireComponent(typeof(RawImage))]
[RequireComponent(typeof(Mask))]
public class FadeUI : MonoBehaviour, IFade
{
	[SerializeField]
	[Range(0, 1)]
	float cutoutRange;

	[SerializeField]
	Material mat;

	[SerializeField]
	RenderTexture rt;

	[SerializeField]
	Texture texture;
	
	/// <summary>
	/// 切り抜く範囲
	/// </summary>
	public float Range
	{
		set
		{
			// Only this setter redraws; editing cutoutRange in the Inspector alone does not call
			// UpdateMaskCutout.
			cutoutRange = value;
			UpdateMaskCutout(cutoutRange);
		}
		get
		{
			return cutoutRange;
		}
	}
	

	void UpdateMaskCutout(float range)
	{
		mat.SetFloat("_Range", range);

		//textureにmatをかけて結果をrtに描画
		Graphics.Blit(texture, rt, mat);

		//Maskの処理順番を新しくする。
		//Maskはnextで作られたものから順に透過されていくので変更する。
		Mask mask = GetComponent<Mask>();
		mask.enabled = false;
		mask.enabled = true;
	}
}
