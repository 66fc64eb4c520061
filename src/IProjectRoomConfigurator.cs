using IO.Swagger.Model;

/// <summary>
/// Sets up a newly created project's room.
/// </summary>
public interface IProjectRoomConfigurator
{
    bool ConfigureProject(Project p);
}
