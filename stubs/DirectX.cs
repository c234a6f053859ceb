// Stand-in for Managed DirectX 9 (Microsoft.DirectX): the math types that the game calls,
// computed for real with the conventions of Direct3D (row vectors, left-handed). Not the real library.
namespace Microsoft.DirectX
{
	using System;

	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	public struct Matrix
	{
		float[] m; // 16 values row by row, never changed once made; null is the zero matrix

		static Matrix Make(params float[] values)
		{
			Matrix result;
			result.m = values;
			return result;
		}

		float At(int row, int column)
		{
			return m == null ? 0f : m[row * 4 + column];
		}

		public static Matrix Identity
		{
			get { return Make(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
		}

		public static Matrix Translation(float x, float y, float z)
		{
			return Make(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
		}

		public static Matrix Scaling(float x, float y, float z)
		{
			return Make(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1);
		}

		public static Matrix RotationX(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return Make(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
		}

		public static Matrix RotationY(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return Make(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
		}

		public static Matrix RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return Make(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
		}

		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float yScale = 1f / (float)Math.Tan(fieldOfViewY / 2);
			float q = zfarPlane / (zfarPlane - znearPlane);
			return Make(yScale / aspectRatio, 0, 0, 0, 0, yScale, 0, 0, 0, 0, q, 1, 0, 0, -znearPlane * q, 0);
		}

		public static Matrix operator *(Matrix left, Matrix right)
		{
			float[] product = new float[16];
			for (int row = 0; row < 4; row++)
				for (int column = 0; column < 4; column++)
					for (int k = 0; k < 4; k++)
						product[row * 4 + column] += left.At(row, k) * right.At(k, column);
			return Make(product);
		}
	}
}
