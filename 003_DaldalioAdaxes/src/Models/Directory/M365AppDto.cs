/*
 * One app entry; the builder keeps one per service name across licenses.
 */
namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class M365AppDto
{
    public string Id { get; set; }


    public string DisplayName { get; set; }


    public bool AutoAssignable { get; set; }
}
