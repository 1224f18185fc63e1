// Stand-in for Managed DirectX (which can't be had here): the Microsoft.DirectX math types the
// editor uses - Vector2, Vector3, Matrix and Quaternion - with real arithmetic written by hand
// after the Direct3D conventions: row vectors (v * M), left-handed, translation in M41..M43.
// Only the members the editor calls are here; there is no SIMD and no other D3DX helper.
namespace Microsoft.DirectX {
	using System;

	public struct Vector2 {
		public float X;
		public float Y;

		public Vector2(float x, float y) {
			X = x;
			Y = y;
		}

		public float Length() {
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b) {
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}
	}

	public struct Vector3 {
		public float X;
		public float Y;
		public float Z;

		public Vector3(float x, float y, float z) {
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 v, float s) {
			return new Vector3(v.X * s, v.Y * s, v.Z * s);
		}

		public static Vector3 operator *(float s, Vector3 v) {
			return new Vector3(v.X * s, v.Y * s, v.Z * s);
		}

		/// <summary>Adds v to this vector in place.</summary>
		public void Add(Vector3 v) {
			X += v.X;
			Y += v.Y;
			Z += v.Z;
		}

		/// <summary>
		/// Transforms this vector in place as the point (X, Y, Z, 1) by m (row vector times
		/// matrix) and divides the result by its w.
		/// </summary>
		public void TransformCoordinate(Matrix m) {
			float x = X * m.M11 + Y * m.M21 + Z * m.M31 + m.M41;
			float y = X * m.M12 + Y * m.M22 + Z * m.M32 + m.M42;
			float z = X * m.M13 + Y * m.M23 + Z * m.M33 + m.M43;
			float w = X * m.M14 + Y * m.M24 + Z * m.M34 + m.M44;
			X = x / w;
			Y = y / w;
			Z = z / w;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static float Dot(Vector3 a, Vector3 b) {
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public float Length() {
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		internal static Vector3 normalize(Vector3 v) {
			float length = v.Length();
			return length == 0 ? v : v * (1f / length);
		}
	}

	public struct Matrix {
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity {
			get {
				Matrix m = new Matrix();
				m.M11 = m.M22 = m.M33 = m.M44 = 1f;
				return m;
			}
		}

		// Row-major copy: a[row, column], rows and columns counted from 0.
		private float[,] to_array() {
			return new float[,] {
				{ M11, M12, M13, M14 },
				{ M21, M22, M23, M24 },
				{ M31, M32, M33, M34 },
				{ M41, M42, M43, M44 } };
		}

		private static Matrix from_array(double[,] a) {
			Matrix m;
			m.M11 = (float)a[0, 0]; m.M12 = (float)a[0, 1]; m.M13 = (float)a[0, 2]; m.M14 = (float)a[0, 3];
			m.M21 = (float)a[1, 0]; m.M22 = (float)a[1, 1]; m.M23 = (float)a[1, 2]; m.M24 = (float)a[1, 3];
			m.M31 = (float)a[2, 0]; m.M32 = (float)a[2, 1]; m.M33 = (float)a[2, 2]; m.M34 = (float)a[2, 3];
			m.M41 = (float)a[3, 0]; m.M42 = (float)a[3, 1]; m.M43 = (float)a[3, 2]; m.M44 = (float)a[3, 3];
			return m;
		}

		public static Matrix operator *(Matrix left, Matrix right) {
			float[,] a = left.to_array();
			float[,] b = right.to_array();
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++) {
				for (int j = 0; j < 4; j++) {
					double sum = 0;
					for (int k = 0; k < 4; k++) {
						sum += a[i, k] * b[k, j];
					}
					r[i, j] = sum;
				}
			}
			return from_array(r);
		}

		/// <summary>
		/// General 4x4 inverse by Gauss-Jordan elimination with partial pivoting, in double
		/// precision. Throws ArgumentException when the matrix is singular.
		/// </summary>
		public static Matrix Invert(Matrix source) {
			float[,] s = source.to_array();
			double[,] a = new double[4, 4];
			double[,] inv = new double[4, 4];
			for (int i = 0; i < 4; i++) {
				for (int j = 0; j < 4; j++) {
					a[i, j] = s[i, j];
				}
				inv[i, i] = 1;
			}
			for (int col = 0; col < 4; col++) {
				int pivot = col;
				for (int row = col + 1; row < 4; row++) {
					if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col])) {
						pivot = row;
					}
				}
				if (Math.Abs(a[pivot, col]) < 1e-30) {
					throw new ArgumentException("The matrix is singular and has no inverse.");
				}
				for (int j = 0; j < 4; j++) {
					double t = a[col, j]; a[col, j] = a[pivot, j]; a[pivot, j] = t;
					t = inv[col, j]; inv[col, j] = inv[pivot, j]; inv[pivot, j] = t;
				}
				double p = a[col, col];
				for (int j = 0; j < 4; j++) {
					a[col, j] /= p;
					inv[col, j] /= p;
				}
				for (int row = 0; row < 4; row++) {
					if (row != col && a[row, col] != 0) {
						double f = a[row, col];
						for (int j = 0; j < 4; j++) {
							a[row, j] -= f * a[col, j];
							inv[row, j] -= f * inv[col, j];
						}
					}
				}
			}
			return from_array(inv);
		}

		/// <summary>
		/// Left-handed view matrix: z axis from eye toward at, x axis = up cross z, y = z cross x;
		/// the last row holds minus the dot products of each axis with the eye.
		/// </summary>
		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector) {
			Vector3 zaxis = Vector3.normalize(cameraTarget - cameraPosition);
			Vector3 xaxis = Vector3.normalize(Vector3.Cross(cameraUpVector, zaxis));
			Vector3 yaxis = Vector3.Cross(zaxis, xaxis);
			Matrix m = Identity;
			m.M11 = xaxis.X; m.M12 = yaxis.X; m.M13 = zaxis.X;
			m.M21 = xaxis.Y; m.M22 = yaxis.Y; m.M23 = zaxis.Y;
			m.M31 = xaxis.Z; m.M32 = yaxis.Z; m.M33 = zaxis.Z;
			m.M41 = -Vector3.Dot(xaxis, cameraPosition);
			m.M42 = -Vector3.Dot(yaxis, cameraPosition);
			m.M43 = -Vector3.Dot(zaxis, cameraPosition);
			return m;
		}

		/// <summary>
		/// Left-handed perspective projection: y scale = cot(fovy / 2), x scale = y scale / aspect,
		/// depth mapped from znearPlane..zfarPlane to 0..1, w = view z.
		/// </summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane) {
			float y_scale = (float)(1.0 / Math.Tan(fieldOfViewY / 2.0));
			Matrix m = new Matrix();
			m.M11 = y_scale / aspectRatio;
			m.M22 = y_scale;
			m.M33 = zfarPlane / (zfarPlane - znearPlane);
			m.M34 = 1f;
			m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
			return m;
		}

		/// <summary>Rotation matrix of a unit quaternion, for row vectors.</summary>
		public static Matrix RotationQuaternion(Quaternion q) {
			float x = q.X, y = q.Y, z = q.Z, w = q.W;
			Matrix m = Identity;
			m.M11 = 1 - 2 * (y * y + z * z);
			m.M12 = 2 * (x * y + z * w);
			m.M13 = 2 * (x * z - y * w);
			m.M21 = 2 * (x * y - z * w);
			m.M22 = 1 - 2 * (x * x + z * z);
			m.M23 = 2 * (y * z + x * w);
			m.M31 = 2 * (x * z + y * w);
			m.M32 = 2 * (y * z - x * w);
			m.M33 = 1 - 2 * (x * x + y * y);
			return m;
		}
	}

	public struct Quaternion {
		public float X;
		public float Y;
		public float Z;
		public float W;

		private Quaternion(float x, float y, float z, float w) {
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		/// <summary>
		/// Rotation by roll about Z, then pitch about X, then yaw about Y (angles in radians).
		/// </summary>
		public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll) {
			double cy = Math.Cos(yaw / 2.0), sy = Math.Sin(yaw / 2.0);
			double cp = Math.Cos(pitch / 2.0), sp = Math.Sin(pitch / 2.0);
			double cr = Math.Cos(roll / 2.0), sr = Math.Sin(roll / 2.0);
			return new Quaternion(
				(float)(cy * sp * cr + sy * cp * sr),
				(float)(sy * cp * cr - cy * sp * sr),
				(float)(cy * cp * sr - sy * sp * cr),
				(float)(cy * cp * cr + sy * sp * sr));
		}

		/// <summary>
		/// left * right is the rotation left followed by the rotation right, that is the
		/// Hamilton product right·left.
		/// </summary>
		public static Quaternion operator *(Quaternion left, Quaternion right) {
			Quaternion a = right, b = left;
			return new Quaternion(
				a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
				a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
				a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
				a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
		}
	}
}
