using UnityEngine;

public static class MatrixExtensions {
    /// <summary> Get translation-only component of the given transform matrix (its last column). </summary>
    public static Vector4 GetTranslation(this Matrix4x4 matrix) {
        // Column 3 holds the translation in x, y and z, plus w.
        return matrix.GetColumn(3);
    }

    /// <summary> Offsets position by the translation component of the matrix. </summary>
    public static Vector4 Offset(this Matrix4x4 matrix, Vector4 position) {
        // The w components are added too, so a point with w 1 comes out with w 2.
        return position + matrix.GetTranslation();
    }
}
