// Stand-in for Unity's UnityEngine.Graphics (engine stand-in, not the real engine).
// Blit copies the source pixels into the destination; no shader runs.

namespace UnityEngine
{
	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
			RenderTexture src = source as RenderTexture;
			if (dest != null && src != null)
				dest.CopyFrom(src);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			Blit(source, dest);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			Blit(source, dest);
		}
	}
}
