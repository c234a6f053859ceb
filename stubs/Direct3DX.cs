// Stand-in for Managed DirectX 9 D3DX (Microsoft.DirectX.Direct3D: TextureLoader, Mesh, Font, Sprite),
// not the real library: textures are decoded with System.Drawing, meshes draw nothing, and text is
// drawn with System.Drawing into the device's back buffer.
namespace Microsoft.DirectX.Direct3D
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Text.RegularExpressions;

	[Flags] public enum DrawTextFormat { Center = 1, Right = 2, VerticalCenter = 4, Bottom = 8, WordBreak = 16 }
	[Flags] public enum MeshFlags { Managed = 0x220 }

	public static class TextureLoader
	{
		/// <summary>
		/// Decodes the stream as an image; throws on a null or undecodable stream, as D3DX does.
		/// </summary>
		public static Texture FromStream(Device device, Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			return new Texture(new Bitmap(stream));
		}
	}

	public struct ExtendedMaterial
	{
		public Material Material3D;
		public string TextureFilename;
	}

	public class Mesh
	{
		static readonly Regex material = new Regex(
			@"\bMaterial\s+\w*\s*\{\s*([-\d.]+);\s*([-\d.]+);\s*([-\d.]+);\s*([-\d.]+);;[^{}]*(?:TextureFilename\s*\{\s*""([^""]*)"";\s*\})?");

		/// <summary>
		/// Reads the materials (diffuse colour, texture name) of a text .x file; the mesh itself draws nothing.
		/// </summary>
		public static Mesh FromStream(Stream stream, MeshFlags options, Device device, out ExtendedMaterial[] materials)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			MatchCollection found = material.Matches(new StreamReader(stream).ReadToEnd());
			materials = new ExtendedMaterial[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				Func<int, int> channel = g => (int)(255 * float.Parse(found[i].Groups[g].Value, CultureInfo.InvariantCulture));
				materials[i].Material3D.Diffuse = Color.FromArgb(channel(4), channel(1), channel(2), channel(3));
				if (found[i].Groups[5].Success)
					materials[i].TextureFilename = found[i].Groups[5].Value;
			}
			return new Mesh();
		}

		public void DrawSubset(int attributeID)
		{
		}
	}

	public class Sprite
	{
	}

	public class Font
	{
		readonly Device device;
		readonly System.Drawing.Font font;

		public Font(Device device, System.Drawing.Font font)
		{
			this.device = device;
			this.font = font;
		}

		/// <summary>
		/// Draws the text into the device's back buffer, in the rectangle, aligned by the format.
		/// Without WordBreak each line is laid out on its own, as D3DX does: aligned in the rectangle,
		/// the block of lines placed vertically, and a line wider than the rectangle cut off by it.
		/// </summary>
		public void DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
		{
			using (StringFormat layout = new StringFormat())
			using (Brush brush = new SolidBrush(color))
			using (Graphics g = Graphics.FromImage(device.backBuffer))
			{
				if ((format & DrawTextFormat.Center) != 0)
					layout.Alignment = StringAlignment.Center;
				else if ((format & DrawTextFormat.Right) != 0)
					layout.Alignment = StringAlignment.Far;
				if ((format & DrawTextFormat.WordBreak) != 0)
				{
					if ((format & DrawTextFormat.VerticalCenter) != 0)
						layout.LineAlignment = StringAlignment.Center;
					else if ((format & DrawTextFormat.Bottom) != 0)
						layout.LineAlignment = StringAlignment.Far;
					g.DrawString(text, font, brush, rect, layout);
					return;
				}
				layout.FormatFlags = StringFormatFlags.NoWrap;
				string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
				int lineHeight = (int)Math.Ceiling(font.GetHeight(g));
				int top = rect.Top;
				if ((format & DrawTextFormat.VerticalCenter) != 0)
					top += (rect.Height - lines.Length * lineHeight) / 2;
				else if ((format & DrawTextFormat.Bottom) != 0)
					top = rect.Bottom - lines.Length * lineHeight;
				g.SetClip(rect);
				for (int i = 0; i < lines.Length; i++)
				{
					int width = Math.Max(rect.Width, (int)Math.Ceiling(g.MeasureString(lines[i], font).Width));
					int left = rect.Left;
					if ((format & DrawTextFormat.Center) != 0)
						left += (rect.Width - width) / 2;
					else if ((format & DrawTextFormat.Right) != 0)
						left = rect.Right - width;
					g.DrawString(lines[i], font, brush, new Rectangle(left, top + i * lineHeight, width, lineHeight), layout);
				}
			}
		}
	}
}
