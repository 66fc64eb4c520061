/*
 * An image fragment painter whose flood-fill masks are the fragment's own masks, and whose
 * stroke-free render re-renders the fragment.
 */
using UnityEngine;
using OpenCVForUnity;

public class FullImageFragmentPainter : ImageFragmentPainter {
	public override Mat FloodFillMask
	{
		get { return FragmentMask; }
	}
	
	public override Mat TransparentFloodFillMask
	{
		get { return TransparentFragmentMask; }
	}
	
	private Mat InverseFloodFillMask
	{
		get { return InverseFragmentMask; }
	}

	public override void RenderWithNoPaintStrokes ()
	{
		ReRenderFragment();
	}
}
