/*
 * While this component is enabled, it puts the Shaders/Grayscale material on the Image and shows a
 * tinted veil over it; disabling clears both. The material is loaded from Resources on first use
 * and shared by every instance through a static field.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Grayscale : MonoBehaviour
{
	private void Awake()
	{
		this.inactiveVeil.gameObject.SetActive(false);
		this.sourceImg = base.GetComponent<Image>();
	}

	private void OnEnable()
	{
		this.ActivateGrayscale(true);
	}

	private void OnDisable()
	{
		this.ActivateGrayscale(false);
	}

	private void ActivateGrayscale(bool activate)
	{
		if (activate && Grayscale.grayscaleMaterial == null)
		{
			Grayscale.grayscaleMaterial = new Material((Shader)Resources.Load("Shaders/Grayscale"));
		}
		if (activate)
		{
			this.inactiveVeil.color = Grayscale.VeilColor;
			this.inactiveVeil.gameObject.SetActive(true);
			this.sourceImg.material = Grayscale.grayscaleMaterial;
		}
		else
		{
			if (this.inactiveVeil != null)
			{
				this.inactiveVeil.gameObject.SetActive(false);
			}
			if (this.sourceImg != null)
			{
				// A null material makes the Image fall back to its default UI material.
				this.sourceImg.material = null;
			}
		}
	}

	private static readonly Color VeilColor = new Color32(93, 107, 102, 153);

	private static Material grayscaleMaterial;

	[SerializeField]
	private RawImage inactiveVeil;

	private Image sourceImg;
}
