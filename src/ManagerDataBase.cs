// Configuration of one of the managers of the ApplicationManager; Create adds or configures it.
public abstract class ManagerDataBase : DataBase<ConfigurationBase, ApplicationManager>
{
}
