/*
 * Grows a single-channel paint mask from a stroke by flood filling the source image from each
 * still-unpainted stroke point, merging every fill into a padded working copy and writing the
 * union back, so painted pixels are only ever added. ApplySmoothing reads its operation and kernel
 * sizes from the project settings and runs Dilate and Erode on the mask in place, in the order the
 * chosen operation names.
 */
using UnityEngine;
using OpenCVForUnity;
using System.Collections.Generic;

public class FloodFiller {
	/// <param name="fillSource">Image to on to use when determine color difference for floodFilling.</param>
	/// <param name="stroke">Stroke.</param>
	/// <param name="floodTarget">Flood fill mask.</param>
	public void FloodFill(Mat fillSource, FloodFillSettings fillSettings, List<Point> stroke, Mat floodTarget, bool pruneRedundantStrokePoints = false)
	{
		// An empty stroke returns before the profiler start is logged, so start and end stay
		// paired.
		if(stroke.Count == 0) { return; }
		
		Singleton<Profiler>.Instance.LogMethodStart();
		
		//Build a test mask that has all the pixels along the stroke, if they are not already painted
		//prune the points along the stroke that are already painted since they are expensive to floodfill.
		//then floodfill those points that are not painted already.
		
		List<Point> pointsToRemove = new List<Point>();
		List<Point> unpaintedStrokePoints = new List<Point>();
		byte[] byteBuffer = new byte[1];
		foreach (Point p in stroke)
		{
			// Row comes from y and column from x; only the first byte is read, and any nonzero
			// value counts as painted.
			floodTarget.get((int)p.y, (int)p.x, byteBuffer);
			if(byteBuffer[0] == 0)
			{
				unpaintedStrokePoints.Add(p);
			}
			else
			{
				pointsToRemove.Add(p);
			}
		}
		
		if(unpaintedStrokePoints.Count > 0)
		{
			//setup floodfill
			int connectivity = 4;
			// Bits 8 to 15 carry the value 255 that floodFill writes into the mask; bit 17 is
			// OpenCV's mask-only flag, so fillSource is not changed.
			int val = 65280; //(255 << 8);
			int floodFillFlags = connectivity + val + (1 << 17);
			if(fillSettings.FixedRange)
			{
				// Bit 16 is OpenCV's fixed-range flag, comparing each pixel with the seed instead
				// of its neighbour.
				floodFillFlags = connectivity + val + (1 << 16) + (1 << 17);
			}
			
			// OpenCV needs a flood mask two pixels wider and taller than the image, so the working
			// mats get a one-pixel border and image pixel (x, y) sits at (x+1, y+1).
			Mat mysteryMat = Mat.zeros(floodTarget.rows() + 2, floodTarget.cols() + 2, floodTarget.type());
			Core.copyMakeBorder( floodTarget, mysteryMat, 1, 1, 1, 1, Core.BORDER_CONSTANT);
			Mat maskFilter = mysteryMat.clone();
			Core.copyMakeBorder( floodTarget, maskFilter, 1, 1, 1, 1, Core.BORDER_CONSTANT, new Scalar(0));

			//mark already know regions of the mask as "safe", so floodfill wont hit them
			Mat disableMat = new Mat(mysteryMat.size(), mysteryMat.type());
			disableMat.setTo(Scalar.all(100));
			disableMat.copyTo(maskFilter, maskFilter);
			disableMat.setTo(Scalar.all(0));
			
			Mat mask = Mat.zeros(floodTarget.rows(), floodTarget.cols(), floodTarget.type());

			int i = 0;
			foreach(Point p in unpaintedStrokePoints)
			{
				// Each fill starts from everything filled so far, so regions reached by earlier
				// points are not filled again.
				maskFilter.copyTo(mysteryMat);
				Point mysteryMatPoint = p.clone();
				mysteryMatPoint.x++; mysteryMatPoint.y++;
				maskFilter.get((int)mysteryMatPoint.y, (int)mysteryMatPoint.x, byteBuffer);
				// A point covered by an earlier fill in this loop is skipped, and dropped from the
				// stroke when pruning.
				if(byteBuffer[0] == 0)
				{
					Imgproc.floodFill(fillSource, mysteryMat, p, Scalar.all(255), null, fillSettings.FillDeltaLow, fillSettings.FillDeltaHigh, floodFillFlags);
					
					// New pixels are 255 and earlier ones stay 100 or 255, so the OR keeps the
					// running union.
					Core.bitwise_or(mysteryMat, maskFilter, maskFilter);
					
					disableMat.copyTo(mysteryMat, maskFilter);
				}
				else  if(pruneRedundantStrokePoints)
				{
					pointsToRemove.Add(p);
				}
				i++;
			}
			
			// Example: a pre-painted 100 and a new 255 both exceed 50 and become 255, leaving a
			// binary mask.
			Imgproc.threshold(maskFilter, maskFilter, 50, 255, Imgproc.THRESH_BINARY);
			
			mask.Dispose();
			// The view drops the border to line up with floodTarget; copying with itself as mask
			// only sets pixels, never clears them.
			mask = new Mat(maskFilter, new OpenCVForUnity.Rect(1, 1, floodTarget.cols(), floodTarget.rows()));
			mask.copyTo(floodTarget, mask);
			mask.Dispose();
			maskFilter.Dispose();
			disableMat.Dispose();
			mysteryMat.Dispose();
		}
		
		// Without pruning the stroke stays intact, although painted points were collected.
		if(pruneRedundantStrokePoints)
		{
			foreach (Point p in pointsToRemove)
			{
				stroke.Remove(p);
			}
		}
		
		Singleton<Profiler>.Instance.LogMethodEnd();

	}
	
	
	public void ApplySmoothing(Mat target)
	{
		Singleton<Profiler>.Instance.LogMethodStart();
		
		FillSmoothingSettings smoothSettings = Singleton<ProjectEditor>.Instance.Settings.SmoothingSettings;
		float dSize = smoothSettings.DilationKernal;
		float eSize = smoothSettings.ErosionKernal;

		// Nothing happens unless a kernel size is positive; an operation whose own kernel is zero
		// or less is skipped with a warning.
		if(dSize > 0 || eSize > 0)
		{
			
			Singleton<SurfacePaintingDebugger>.Instance.AddState(target, "new Mask before smoothing");
			FillSmoothingSettings.KOpType opType = smoothSettings.OpType;
			switch(opType)
			{
				case FillSmoothingSettings.KOpType.DILATE:
					Dilate(target, smoothSettings, smoothSettings.DilationKernal);
					break;
				// Dilating then eroding closes small gaps; the reverse order below removes small
				// specks.
				case FillSmoothingSettings.KOpType.DILATE_THEN_ERODE:
					Dilate(target, smoothSettings, smoothSettings.DilationKernal);
					Erode(target, smoothSettings);
					break;
				case FillSmoothingSettings.KOpType.ERODE_THEN_DILATE:
					Singleton<Profiler>.Instance.LogMethodStart("Erode");
					Erode(target, smoothSettings);
					Singleton<Profiler>.Instance.LogMethodEnd("Erode");

					Singleton<Profiler>.Instance.LogMethodStart("Dilate");
					Dilate(target, smoothSettings, smoothSettings.DilationKernal);
					Singleton<Profiler>.Instance.LogMethodEnd("Dilate");
					break;
				case FillSmoothingSettings.KOpType.D2_ERODE_THEN_DILATE:
					Singleton<Profiler>.Instance.LogMethodStart("Dilate");
					// Example: a dilation kernel of 10 gives a first pass of 5, and 3 gives 2.
					Dilate(target, smoothSettings, Mathf.Max(2f, smoothSettings.DilationKernal / 2f));
					Singleton<Profiler>.Instance.LogMethodEnd("Dilate");
					Singleton<Profiler>.Instance.LogMethodStart("Erode");
					Erode(target, smoothSettings);
					Singleton<Profiler>.Instance.LogMethodEnd("Erode");

					Singleton<Profiler>.Instance.LogMethodStart("Dilate2");
					Dilate(target, smoothSettings, smoothSettings.DilationKernal);
					Singleton<Profiler>.Instance.LogMethodEnd("Dilate2");
					break;
				case FillSmoothingSettings.KOpType.ERODE:
					Erode(target, smoothSettings);
					break;
			}
			Singleton<SurfacePaintingDebugger>.Instance.AddState(target, "Mask after smoothing by " + opType + " " + dSize + " / " + eSize);
		}
		
		Singleton<Profiler>.Instance.LogMethodEnd();
	}
	
	private void Dilate(Mat target, FillSmoothingSettings smoothSettings, float dSize) {
		if(dSize <= 0) { Debug.LogWarning("Selected DIlate, but kernal is <= 0"); return; }
		// RECT maps to MORPH_RECT, another type with underlying value 0 to MORPH_CROSS, the rest
		// to MORPH_ELLIPSE.
		int morph_type = smoothSettings.DilationKernalType == FillSmoothingSettings.KType.RECT ? Imgproc.MORPH_RECT : (int)smoothSettings.DilationKernalType == 0 ? Imgproc.MORPH_CROSS : Imgproc.MORPH_ELLIPSE;
		
		Singleton<Profiler>.Instance.LogMethodStart("GetStructuringElement");
		Mat element = Imgproc.getStructuringElement( morph_type,
		                                            new Size( dSize, dSize ));
		Singleton<Profiler>.Instance.LogMethodEnd("GetStructuringElement");

		Singleton<Profiler>.Instance.LogMethodStart("ImgprocDilate");
		Imgproc.dilate( target, target, element );
		Singleton<Profiler>.Instance.LogMethodEnd("ImgprocDilate");
	}
	
	private void Erode(Mat target, FillSmoothingSettings smoothSettings)
	{
		// Unlike Dilate, the size always comes from the settings.
		float eSize = smoothSettings.ErosionKernal;
		if(eSize <= 0) { Debug.LogWarning("Selected Erode, but kernal is <= 0"); return; }
		int morph_type = smoothSettings.ErosionKernalType == FillSmoothingSettings.KType.RECT ? Imgproc.MORPH_RECT : (int)smoothSettings.ErosionKernalType == 0 ? Imgproc.MORPH_CROSS : Imgproc.MORPH_ELLIPSE;
		
		Singleton<Profiler>.Instance.LogMethodStart("GetStructuringElement");
		Mat element = Imgproc.getStructuringElement( morph_type,
		                                            new Size( eSize, eSize ));
		Singleton<Profiler>.Instance.LogMethodEnd("GetStructuringElement");

		Singleton<Profiler>.Instance.LogMethodStart("ImgprocErode");
		Imgproc.erode( target, target, element );
		Singleton<Profiler>.Instance.LogMethodEnd("ImgprocErode");
	}
}
