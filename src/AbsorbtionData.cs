using UnityEngine;
/// <summary>
/// Pair record linking a donar to the absorber that takes its mass.
/// </summary>
public class AbsorbtionData {

	public readonly PhysicObject absorber,donar;
	/// <summary>Mass that absorbed by the absorber.This value is the result of sum of all neibough lastAbsorbedMass </summary>
	public float totalAbsorbedMass;
	/// <summary> Pursed mass by the donar </summary>
	public float lastAbsorbedMass;
	public float curDistance;
	public float distanceAspect;

	/// <summary>
	/// Argument order is donar first, then absorber.
	/// </summary>
	public AbsorbtionData(PhysicObject donar, PhysicObject absorber) {
		this.donar = donar;
		this.absorber = absorber;
	}
	/// <summary>
	/// Identity is by GetHashCode, so obj matches when it is either the absorber or the donar.
	/// </summary>
	public bool Contains(PhysicObject obj) {
		int hash = obj.GetHashCode();
		if (hash == absorber.GetHashCode() ||
			 hash == donar.GetHashCode())
			return true;
		return false;
	}
	/// <summary>
	/// Same test for a bare hash, like the keys AIBase stores objects under.
	/// </summary>
	public bool Contains(int objHash) {

		if (objHash == absorber.GetHashCode() ||
			 objHash == donar.GetHashCode())
			return true;
		return false;
	}
}
