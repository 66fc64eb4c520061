/*
 * Keeps a room's surface planes and camera in the Unity scene in step with a RoomView model.
 * ConfigureRoomView builds the model's surface list from the scene, and SaveRoomGridToModel writes
 * scene transforms back into that list by index. LoadRoomGridFromModel pushes model transforms
 * onto the scene and moves "counter" surfaces out into RoomObjects. The plane array is cached from
 * roomParent's children, so OnAllSurfacesReset must run whenever that parent is replaced. Save and
 * load pair model surfaces with scene planes by position, so the child order returned by
 * GetComponentsInChildren matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IO.Swagger.Model;
using UnityEngine.UI;

public class RoomGridView : MonoBehaviour
{

    public GameObject roomParent;
    public Camera DefaultRoomCamera;

    /// <summary>
    /// Lazily built cache of the SurfaceManager components under roomParent; null means it has not
    /// been built yet or was cleared by OnAllSurfacesReset.
    /// </summary>
    private SurfaceManager[] defaultSurfacePlanes;

    protected SurfaceManager[] DefaultSurfacesPlanes
    {
        get
        {
            // The array is filled once on first access and reused afterwards. If roomParent has no
            // SurfaceManager children it is empty, and every loop over it does nothing.
            if (defaultSurfacePlanes == null)
            {
                SurfaceManager[] surfaceMan = roomParent.GetComponentsInChildren<SurfaceManager>();
                defaultSurfacePlanes = new SurfaceManager[surfaceMan.Length];
                for (int i = 0; i < surfaceMan.Length; i++)
                {
                    defaultSurfacePlanes[i] = surfaceMan[i];
                }
            }
            return defaultSurfacePlanes;
        }
    }

    public void OnAllSurfacesReset(GameObject newParent)
    {
        roomParent = newParent;
        // Clearing the cache makes the next DefaultSurfacesPlanes read scan newParent instead of
        // the old parent.
        defaultSurfacePlanes = null;
    }
   
    /// <summary>
    /// Sets the camera from the model, then records the current scene surfaces into the model.
    /// </summary>
    public void CreateRoomGridViewModel(RoomView roomView, Camera uiCamera, RawImage roomImage)
    {
        //configure surface of the rooms and current camera 
        roomView.CameraTransform.ApplyToTransform(DefaultRoomCamera.transform);

        DefaultRoomCamera.fieldOfView = roomView.GetCameraFov();

        CameraUtils.AlignCameraToImage(uiCamera, roomImage, DefaultRoomCamera);
        ConfigureRoomView(roomView);
    }

    public void ConfigureRoomView(RoomView roomView)
    {
        // Surfaces are appended to roomView.Surfaces, not replaced, so their indices match plane
        // indices only if the list starts empty.
        roomView.RoomParentTransform = new TransformItem().Apply(roomParent.transform);
        for (int i = 0; i < DefaultSurfacesPlanes.Length; i++)
        {
            GameObject surface = DefaultSurfacesPlanes[i].gameObject;
            Surface s = new Surface()
            {                
                Transform = new TransformItem().Apply(surface.transform)
            };
            // Each surface type is stored as a colour string. A type not listed here leaves
            // SurfaceTypeString unset.
            switch (DefaultSurfacesPlanes[i].surfaceType)
            {
                case SurfaceManager.SurfaceType.BACKWALL:
                    s.SurfaceTypeString = "blue";
                    break;
                case SurfaceManager.SurfaceType.CEILING:
                    s.SurfaceTypeString = "purple";
                    break;
                case SurfaceManager.SurfaceType.FLOOR:
                    s.SurfaceTypeString = "yellow";
                    break;
                case SurfaceManager.SurfaceType.LEFTWALL:
                    s.SurfaceTypeString = "red";
                    break;
                case SurfaceManager.SurfaceType.RIGHTWALL:
                    s.SurfaceTypeString = "green";
                    break;
            }
            roomView.Surfaces.Add(s);
        }
    }

    /// <summary>
    /// Assumes Surfaces[i] belongs to plane i, as ConfigureRoomView appends them. If Surfaces is
    /// shorter than the plane array, the indexer throws ArgumentOutOfRangeException.
    /// </summary>
    public void SaveRoomGridToModel(RoomView roomView)
    {
        roomView.RoomParentTransform.Apply(roomParent.transform);
        for (int i = 0; i < DefaultSurfacesPlanes.Length; i++)
        {
            GameObject surface = DefaultSurfacesPlanes[i].gameObject;
            Surface s = roomView.Surfaces[i];
            s.Transform.Apply(surface.transform);
        }
    }

    public void LoadRoomGridFromModel(RoomView roomView, Camera uiCamera, RawImage roomImage)
    {
        roomView.CameraTransform.ApplyToTransform(DefaultRoomCamera.transform);

        DefaultRoomCamera.fieldOfView = roomView.GetCameraFov();

        CameraUtils.AlignCameraToImage(uiCamera, roomImage, DefaultRoomCamera);

        roomView.RoomParentTransform.ApplyToTransform(roomParent.transform);

        int surfaceCounter = 0;
        // Counter surfaces are collected here and removed after the loop, because removing from a
        // List inside its own foreach throws InvalidOperationException.
        List<Surface> removeList = new List<Surface>();

        if(roomView.RoomObjects == null)
        {
            roomView.RoomObjects = new List<RoomObjectItem>();
        }

        foreach (Surface surface in roomView.Surfaces)
        {
            
            if(surface.SurfaceTypeString != null && surface.SurfaceTypeString.Equals("counter"))
            {
                removeList.Add(surface);
                // By default, 'counter' type surfaces are actually room objects
                CounterItem counter = surface as CounterItem;
                RoomObjectSelection selection = surface.SurfaceTreatmentApplication.AsRoomObjectSelectionV3API();

                RoomObjectItem roomObjItem = new RoomObjectItem() {
                    Id = surface.Id,
                    Transform = surface.Transform,
                    RoomObjectSelection = selection,
                    OptionalItemsVisible = counter.ShowCounterBase
                };

                if (counter is CompositeCounterItem )
                {
                    CompositeCounterItem compositeCounter = counter as CompositeCounterItem;
                    // Chooses the first variation whose GeometrySource matches the composite type.
                    // If none matches, the selection keeps its existing GeometryDefinition.
                    string compositeGeometrySourceString = CounterConstants.SurfaceCounterTypeStringToGeometrySourceString(compositeCounter.CompositeType);

                    foreach(GeometryDefinition geometryDefn in selection.RoomObjectDefinition().GetVariations())
                    {
                        if(geometryDefn.GeometrySource.Equals(compositeGeometrySourceString))
                        {
                            selection.GeometryDefinition = geometryDefn;
                            break;
                        }
                    }
                    
                    roomObjItem.Children = new List<RoomObjectItem>();
                    foreach (CounterItem child in compositeCounter.SubCounters ) {

                        // Each child gets the same selection object as its parent, so a later
                        // change to one selection shows in all of them.
                        RoomObjectItem childRoomObjItem = new RoomObjectItem() {
                            Id = child.Id,
                            Transform = child.Transform,
                            RoomObjectSelection = selection,
                            OptionalItemsVisible = child.ShowCounterBase
                    };
                        roomObjItem.Children.Add(childRoomObjItem);
                    }
                }

                roomView.RoomObjects.Add(roomObjItem);
            } 
            else
            {
                // Copies the obsolete SurfaceTreatment into Product only when Product is missing.
                if(surface.SurfaceTreatmentApplication != null && surface.SurfaceTreatmentApplication.Product == null && surface.SurfaceTreatmentApplication.SurfaceTreatment != null )
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    surface.SurfaceTreatmentApplication.Product = surface.SurfaceTreatmentApplication.SurfaceTreatment;
#pragma warning restore CS0618 // Type or member is obsolete
                }
                // surfaceCounter advances only for non-counter surfaces. For example, with planes
                // A and B and surfaces [wall, counter, floor], wall goes to A and floor to B.
                // Removing the counter afterwards leaves [wall, floor] lined up with the planes
                // for SaveRoomGridToModel.
                GameObject roomSurface = DefaultSurfacesPlanes[surfaceCounter++].gameObject;
                surface.Transform.ApplyToTransform(roomSurface.transform);
                SurfaceManager sm = roomSurface.GetComponent<SurfaceManager>();
                // The widgets and material scale are refreshed after the transform is applied, so
                // they follow the new placement.
                sm.MoveRotateWidgets();
                sm.ScaleSurfaceMaterial();
            }
        }

        foreach (Surface surface in removeList)
        {
            roomView.Surfaces.Remove(surface);
        }
    }
}
