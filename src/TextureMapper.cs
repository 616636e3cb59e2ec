using UnityEngine;

/// <summary>
/// Maps a frame of a sprite sheet with horizontalCount by verticalCount cells to UV coordinates.
/// Frames run left to right from the top row; UV y counts from the bottom of the texture.
/// </summary>
public class TextureMapper
{
	int horizontalCount;
	int verticalCount;

	public TextureMapper(int horizontalCount, int verticalCount)
	{
		this.horizontalCount = horizontalCount;
		this.verticalCount = verticalCount;
	}

	/// <summary>
	/// Cell width in UV.
	/// </summary>
	public float width
	{
		get { return 1f / horizontalCount; }
	}

	/// <summary>
	/// Cell height in UV.
	/// </summary>
	public float height
	{
		get { return 1f / verticalCount; }
	}

	/// <summary>
	/// The UV of the cell's bottom-left corner. Example: frame 5 of a 4x4 sheet is column 1, row 1,
	/// giving (0.25, 0.5).
	/// </summary>
	public Vector2 GetOffset(int frame)
	{
		int column = frame % horizontalCount;
		int row = frame / horizontalCount;
		return new Vector2(column * width, 1f - (row + 1) * height);
	}
}
