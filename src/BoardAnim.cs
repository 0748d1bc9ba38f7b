/*
 * Groups a board's animated GUI pieces and shows or hides them together, setting isShown first.
 * The four arrays are walked in a fixed order: general, rect, image and control animations.
 */
using UnityEngine;

public class BoardAnim : MonoBehaviour
{
	public bool dontHideOther;
	public GuiAnim[] guiAnims;
	public GuiRectAnim[] guiRectAnims;
	public GuiImageAnim[] guiImageAnims;
	public GuiRectAnim[] controllsAnims;
	public bool isShown;

	public void Show()
	{
		isShown = true;
		for (int i = 0; i < guiAnims.Length; i++)
		{
			guiAnims[i].Show();
		}
		for (int i = 0; i < guiRectAnims.Length; i++)
		{
			guiRectAnims[i].Show();
		}
		for (int i = 0; i < guiImageAnims.Length; i++)
		{
			guiImageAnims[i].Show();
		}

		for (int i = 0; i < controllsAnims.Length; i++)
		{
			controllsAnims[i].Show();
		}
	}

	/// <summary>
	/// Mirrors Show, asking each piece to animate out.
	/// </summary>
	public void Hide()
	{
		isShown = false;
		for (int i = 0; i < guiAnims.Length; i++)
		{
			guiAnims[i].Hide();
		}
		for (int i = 0; i < guiRectAnims.Length; i++)
		{
			guiRectAnims[i].Hide();
		}
		for (int i = 0; i < guiImageAnims.Length; i++)
		{
			guiImageAnims[i].Hide();
		}

		for (int i = 0; i < controllsAnims.Length; i++)
		{
			controllsAnims[i].Hide();
		}
	}

	/// <summary>
	/// Same fan-out as Show, but each piece appears at once without animating.
	/// </summary>
	public void ShowWithoutAnim()
	{
		isShown = true;
		for (int i = 0; i < guiAnims.Length; i++)
		{
			guiAnims[i].ShowWithoutAnim();
		}
		for (int i = 0; i < guiRectAnims.Length; i++)
		{
			guiRectAnims[i].ShowWithoutAnim();
		}
		for (int i = 0; i < guiImageAnims.Length; i++)
		{
			guiImageAnims[i].ShowWithoutAnim();
		}

		for (int i = 0; i < controllsAnims.Length; i++)
		{
			controllsAnims[i].ShowWithoutAnim();
		}
	}

	public void HideImmediately()
	{
		isShown = false;
		for (int i = 0; i < guiAnims.Length; i++)
		{
			guiAnims[i].HideImmediately();
		}
		for (int i = 0; i < guiRectAnims.Length; i++)
		{
			guiRectAnims[i].HideImmediately();
		}
		for (int i = 0; i < guiImageAnims.Length; i++)
		{
			guiImageAnims[i].Hide();
		}

		for (int i = 0; i < controllsAnims.Length; i++)
		{
			controllsAnims[i].HideImmediately();
		}
	}

	/// <summary>
	/// Hides only the control animations and leaves isShown unchanged; BoardManager calls this on
	/// the other boards when the new one has dontHideOther, so they stay visible under it.
	/// </summary>
	public void HideControls()
	{
		for (int i = 0; i < controllsAnims.Length; i++)
		{
			controllsAnims[i].Hide();
		}
	}
}
