/*
 * Keeps one library of room object definitions behind a singleton and finds entries by id. The
 * list is created empty on first access and handed out by reference, so whatever callers put in it
 * is what lookups, unloading and the load callback see. Resetting drops it, and the next access
 * starts a new empty list.
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using System;

//!!!!***** The furniture object ids must match with Solrevio.Service/Models/Room.cs *******!!!!
//!!!!********** Please keep the two in sync as the keys are saved in string form !!! *********!!!!
public class FurnitureDB : Singleton<FurnitureDB>
{

  private List<RoomObjectDefinition> libraryRoomObjectDefinitions;

  public FurnitureDB()
  {
  }


  public List<RoomObjectDefinition> RoomObjectDefinitionLibrary
  {
    get
    {
      if (libraryRoomObjectDefinitions == null)
      {
        libraryRoomObjectDefinitions = new List<RoomObjectDefinition>();
      }
      return libraryRoomObjectDefinitions;
    }
  }

  public RoomObjectDefinition RoomObjectDefinitionForId(string id)
  {
    var result = FindRoomObjectDefinition(RoomObjectDefinitionLibrary, id);
    return result;
  }



  /// <summary>
  /// Scans in order and returns the first definition whose Id equals the id exactly, or null when
  /// nothing matches or the list is empty.
  /// </summary>
  public RoomObjectDefinition FindRoomObjectDefinition(List<RoomObjectDefinition> roomObjectDefinitions, string id)
  {
    foreach (var item in roomObjectDefinitions)
    {
      if (item.Id.Equals(id))
      {
        return item;
      }
    }
    return null;
  }

  public void ResetRoomObjectDefinitions()
  {
    libraryRoomObjectDefinitions = null;
  }

  public void UnloadRoomObjectDefinitions()
  {
    foreach (var roomObjectDefinition in RoomObjectDefinitionLibrary)
    {
      roomObjectDefinition.HeroImage.UnloadImage();
      roomObjectDefinition.HeroImage.UnloadThumbnail();
    }
  }

  /// <summary>
  /// Invokes the callback immediately on the calling thread with the current library, creating it
  /// empty if needed.
  /// </summary>
  public void LoadLibraryRoomObjectDefinitions(Action<List<RoomObjectDefinition>> onFurnitureRetrieved)
  {
    onFurnitureRetrieved.Invoke(RoomObjectDefinitionLibrary);
  }
}
