/*
 * Runs a photo-to-room match on the project's input texture using a private room it creates, then
 * reports the result through a completion handler. The source Mat, matcher and room are all built
 * lazily on first access. Building the room hides the room returned by RoomSupplier. OnDisable
 * disposes the Mat, drops the matcher, destroys the private room and shows the supplier's room
 * again. Callers set the handler, seams and surface through ResetMatcher, then start work with
 * DoMatch. Progress arrives in OnRoomMatchUpdate, which drives the busy indicator and, on
 * completion or failure, calls the handler and deactivates this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TouchScript;

using OpenCVForUnity;

public class RoomEditorPhotoMatcherClient : MonoBehaviour {

	/// <summary>
	/// Called again each time the caller's room is needed: to hide it, to show it again and to pass
	/// it as the original room.
	/// </summary>
	public delegate RoomManager RoomManagerSupplier();
	protected RoomManagerSupplier roomSupplier = null;
	public RoomManagerSupplier RoomSupplier {
		set {
			roomSupplier = value;
		}
		get {
			return roomSupplier;
		}
	}

	/// <summary>
	/// Gets the final status, the private room the matcher worked on, and the supplier's room.
	/// </summary>
	public delegate void RoomMatchCompletedHandler(RoomPhotoMatcher.RoomMatchStatus result, RoomManager modified, RoomManager original);
	protected RoomMatchCompletedHandler onRoomMatchComplete;
	public RoomMatchCompletedHandler OnRoomMatchComplete {
		set {
			onRoomMatchComplete = value;
		}
		get {
			return onRoomMatchComplete;
		}
	}

	public Text DebugText;

	public float DefaultRoomWidthStart = 12f;
	public float DefaultRoomDepthStart = 16f;

	public bool DrawAllSeams = true;

	protected Scalar DefaultDrawColor = new Scalar(80, 227, 194, 255);
	protected Dictionary<EdgeType.EdgeCode, Scalar> colorMap;
	/// <summary>
	/// Built once on first read and then cached in colorMap.
	/// </summary>
	protected Dictionary<EdgeType.EdgeCode, Scalar> DebugColorMap {
		get {
			if (colorMap == null) {
				colorMap = new Dictionary<EdgeType.EdgeCode, Scalar> ();
				colorMap.Add (EdgeType.EdgeCode.BackCeiling, new Scalar (255, 0, 0, 255));
				colorMap.Add (EdgeType.EdgeCode.BackFloor, new Scalar (0, 255, 0, 255));
				colorMap.Add (EdgeType.EdgeCode.LeftBack, new Scalar (255, 0, 255, 255));
				colorMap.Add (EdgeType.EdgeCode.RightBack, new Scalar (255, 255, 0, 255));
				colorMap.Add (EdgeType.EdgeCode.LeftFloor, new Scalar (0, 0, 255, 255));
				colorMap.Add (EdgeType.EdgeCode.RightFloor, new Scalar (0, 255, 255, 255));
				colorMap.Add (EdgeType.EdgeCode.LeftCeiling, new Scalar (255, 255, 255, 255));
				colorMap.Add (EdgeType.EdgeCode.RightCeiling, new Scalar (0, 0, 0, 255));
				colorMap.Add (EdgeType.EdgeCode.Unknown, new Scalar (128, 128, 128, 128));
			}
			return colorMap;
		}
	}

	protected Mat sourceMat;

	protected Mat SourceMat {
		get {
			// Built once from the input texture as a 4-channel 8-bit Mat of height by width. Until
			// OnDisable disposes it, a changed input texture is not picked up.
			if (sourceMat == null) {
				Texture2D sourceTexture = ProjectEditor.Instance.InputTexture;
				sourceMat = new Mat (sourceTexture.height, sourceTexture.width, CvType.CV_8UC4);
				Utils.texture2DToMat (sourceTexture, sourceMat);
			}
			return sourceMat;
		}
	}

	protected RoomPhotoMatcher matcher;

	protected RoomPhotoMatcher RoomMatcher {
		get {
			if (matcher == null) {
				// Building the matcher reads SourceMat and Room, so the first access here also
				// creates the Mat and the private room. Match updates are routed to
				// OnRoomMatchUpdate.
				matcher = new RoomPhotoMatcher (SourceMat, Room, new RoomPhotoMatcher.RoomMatchResultHandler (OnRoomMatchUpdate), null, true);
			}
			return matcher;
		}
	}

	protected RoomManager room;

	protected bool isOwnRoom = false; // room we'll destroy on disable

	protected RoomManager Room {
		get {
			// On first access the room takes the inspector default size, forced against the room
			// image's camera and the output image.
			if (room == null) {
				room = RetrieveRoom();
				room.DefaultWidth = this.DefaultRoomWidthStart;
				room.DefaultDepth = this.DefaultRoomDepthStart;
				room.ForceDefaultRoomSize (ProjectEditor.Instance.RoomImage.canvas.worldCamera, ProjectEditor.Instance.OutputImage);
				IO.Swagger.Model.RoomView view = ProjectEditor.Instance.Projects.CurrentProject.DefaultView ();
				if (!ApplicationConfig.AllowTestScreens ())
					room.AllowEdgeRender (false);
				
				// The field of view and camera transform from the project's default view are
				// applied together, and only when a transform came back. Otherwise the camera
				// keeps its state from NewRoom.
				var setVal = 50f;
				IO.Swagger.Model.TransformItem view_transform = null;
				if (view != null)
					view.ExtractStartingCameraSettings (out setVal, out view_transform);
				if (view_transform != null) {
					view_transform.ApplyToTransform(this.room.GetRoomCamera().transform);
					this.room.GetRoomCamera ().fieldOfView = setVal;
				}
			}
			return room;
		}
	}

	private RoomManager RetrieveRoom() {

		// hide the caller's room while we work on our own
		if (roomSupplier != null) {
			// Keeps only the private room visible; OnDisable shows this room again.
			RoomManager caller = roomSupplier ();
			if (caller != null) {
				caller.gameObject.SetActive (false);
			}
		}

		// Marks the room as owned so that OnDisable destroys it.
		isOwnRoom = true;
		RoomManager value = ProjectEditor.Instance.NewRoom ();
		value.name = "PhotoMatcherOwnedRoom";

		return value;
	}

	public bool ResetMatcher(RoomMatchCompletedHandler completionHandler, List<ImageSeam> seams, SurfaceManager.SurfaceType targetSurface) {
		// Reading RoomMatcher here can itself create the matcher, room and Mat before the busy
		// check.
		if (RoomMatcher.IsBusy)
			return false;

		// Dropping the matcher makes the next read build a fresh one, and that new matcher
		// receives these seams and this surface.
		matcher = null;
		RoomMatcher.Seams = seams;
		RoomMatcher.TargetSurface = targetSurface;
		this.OnRoomMatchComplete = completionHandler;

		return true;
	}

	public bool DoMatch(bool matchOnly = false) {
		if (RoomMatcher.IsBusy) {
			return false;
		}

		// Activating runs OnEnable, which subscribes to user cancel before any work starts.
		this.gameObject.SetActive (true);

		if (matchOnly)
			RoomMatcher.ProcessRequest (RoomPhotoMatcher.MatchRequestType.MATCH_ONLY);
		else
			RoomMatcher.ProcessRequest (RoomPhotoMatcher.MatchRequestType.FULL_MATCH);

		return true;
	}

	void OnEnable() {
		ApplicationModel.OnUserCancelledBusy += this.HandleUserCancel;
	}

	void OnDisable() {
		ApplicationModel.OnUserCancelledBusy -= this.HandleUserCancel;

		// Order matters: the Mat is disposed and the room destroyed here, so the next match
		// rebuilds both from scratch.
		if (sourceMat != null) {
			sourceMat.Dispose ();
			sourceMat = null;
		}
		if (matcher != null) {
			matcher = null;
		}
		// Only a room built by RetrieveRoom is destroyed, and the supplier's room is shown again.
		if (isOwnRoom && room != null) {
			UnityEngine.Object.Destroy (room.gameObject);
			room = null;
			isOwnRoom = false;

			if (roomSupplier != null) {
				RoomManager caller = roomSupplier ();
				if (caller != null) {
					caller.gameObject.SetActive (true);
				}
			}
		}
	}

	public void HideSeams () {
	}

	private void OnRoomMatchUpdate(RoomPhotoMatcher.RoomMatchStatus result, RoomPhotoMatcher matcher) {
		// In test builds, shows the room camera's Euler angles and field of view to two decimals.
		if (ApplicationConfig.AllowTestScreens () && DebugText != null && room != null) {
			var roomEuler = this.room.GetRoomCamera ().transform.rotation.eulerAngles;
			this.DebugText.text = "[" + 
				roomEuler.x.ToString("0.##") + ", " +
				roomEuler.y.ToString("0.##") + ", " +
				roomEuler.z.ToString("0.##") + "] Cam FoV: " +
				this.room.GetRoomCamera ().fieldOfView.ToString("0.##");
		}

		// If we are doing anything, give user indication with busy dialog
		bool showBusy = false;
		string busyMessage = string.Empty;

		switch (result) {
		case RoomPhotoMatcher.RoomMatchStatus.ANALYSIS_STARTED:
			busyMessage = "Analyzing photo";
			showBusy = true;
			break;
		case RoomPhotoMatcher.RoomMatchStatus.CATEGORIZATION_STARTED:
			busyMessage = "Categorizing";
			showBusy = true;
			break;
		case RoomPhotoMatcher.RoomMatchStatus.MATCH_STARTED:
			busyMessage = "Analyzing room";
			showBusy = true;
			break;

		// Redraws the edges and returns early, leaving the busy indicator as it is.
		case RoomPhotoMatcher.RoomMatchStatus.MATCH_UPDATED:
			DrawEdges ();
			return;
		}
		if (showBusy) {
			// Only MATCH_STARTED passes 8 as progress; the other started states pass 0.
			float progress = (result == RoomPhotoMatcher.RoomMatchStatus.MATCH_STARTED) ? 8 : 0;
			ApplicationModel.Instance.ShowBusy (busyMessage, progress);
		} else {
			// Every status not handled above dismisses the busy indicator. Only completion or
			// failure also notifies the handler.
			ApplicationModel.Instance.DismissBusy ();

			if (result == RoomPhotoMatcher.RoomMatchStatus.MATCH_COMPLETED || result == RoomPhotoMatcher.RoomMatchStatus.MATCH_FAILED) {
				if (OnRoomMatchComplete != null) {
					RoomManager caller = (roomSupplier != null) ? roomSupplier () : null;
					OnRoomMatchComplete (result, Room, caller);
					// Deactivating runs OnDisable, which destroys the private room passed as the
					// modified room. The handler must finish with that room before it returns.
					this.gameObject.SetActive (false);
				}
			}
		}
	}

	private void HandleUserCancel() {
		// Acts only while a matcher exists and is busy. It reports MATCH_FAILED with null rooms,
		// then deactivation triggers the cleanup in OnDisable.
		if (matcher != null && matcher.IsBusy) {
			matcher.Cancel ();
			OnRoomMatchComplete (RoomPhotoMatcher.RoomMatchStatus.MATCH_FAILED, null, null);
			this.gameObject.SetActive (false);
			matcher = null;
			HideSeams();
		}
	}

	void DrawEdges () {
	}

}
