/*
 * Draws a texture with immediate-mode GUI, rotated by an angle about a pivot and placed from the
 * object's position read as screen fractions. UpdateSettings derives the draw rect and the pivot.
 * In the editor it reruns on every GUI pass and gizmo draw, so edits show live.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotatableGUITexture : MonoBehaviour {
	public Texture2D texture;
	public float angle;
	public Color color = Color.white;
	public Vector2 pivotOffsetFromCenter;
	public Vector2 pixelOffset;
	public Vector2 pixelSize;

	private Vector2 pos;
	private Vector2 size;
	private Rect rect;
	private Vector2 pivot;
	
	void Start() {
		if (texture)
			UpdateSettings();
	}
	
	private void UpdateSettings() {
		if (pixelSize == Vector2.zero) {
			size = new Vector2(texture.width, texture.height);
		}
		else {
			size = pixelSize;
		}

		// Flips y because GUI space starts at the top left: on an 800x600 screen, position (0.5,
		// 0.25) maps to (400, 450), and a 100x50 size puts the rect corner at (350, 425).
		pos = new Vector2(Screen.width * transform.position.x, Screen.height * (1.0f-transform.position.y));
		pos.x += pixelOffset.x;
		pos.y -= pixelOffset.y;
		rect = new Rect(pos.x - size.x * 0.5f, pos.y - size.y * 0.5f, size.x, size.y);

		pivot = new Vector2(rect.xMin + rect.width * 0.5f, rect.yMin + rect.height * 0.5f);
		pivot.x += pivotOffsetFromCenter.x;
		pivot.y -= pivotOffsetFromCenter.y;
	}
	
	void OnDrawGizmos() {
		if (texture)
			UpdateSettings();
	}

	void OnGUI() {
		if (!texture)
			return;
		
		if (Application.isEditor) {
			UpdateSettings();
		}

	    Matrix4x4 matrixBackup = GUI.matrix;
	    GUIUtility.RotateAroundPivot(angle, pivot);
		
		GUI.depth = (int)(-100.0f * transform.position.z);
		GUI.color = color;
		GUI.DrawTexture(rect, texture);
	    
		GUI.matrix = matrixBackup;
	}
}
