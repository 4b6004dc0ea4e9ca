using System.Web.UI;

/// <summary>
/// Lo que las páginas de contenido piden a su página maestra
/// </summary>
public interface IMasterPage
{
    void RegistrarTrigger(Control sender);
}
