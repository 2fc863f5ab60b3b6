// Stand-ins for Unity's art assets: Texture, Texture2D, Sprite, Material, Shader,
// RuntimeAnimatorController. Blank placeholder objects that keep the values they are given.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Sprite : Object
	{
		Sprite() { }

		public Texture2D texture { get; private set; }

		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "Sprite" };
		}
	}

	public sealed class Shader : Object
	{
		Shader() { }

		/// <summary>No shaders exist here: every name gives a placeholder with that name.</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "Material";
		}

		public Shader shader { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
	}
}
