/// <summary>
/// A component of a physic object; Obj is the PhysicObject it sits on.
/// </summary>
public class PhysicComponent : ComponentBase
{
    public new PhysicObject Obj
    {
        get { return base.Obj as PhysicObject; }
    }
}
