/*
 * Replaces per-component Unity update callbacks with one dispatcher. Each OverridableMonoBehaviour
 * registers itself on Awake and OnEnable and unregisters on OnDisable and OnDestroy. UpdateManager
 * uses reflection to place it only in the arrays whose UpdateMe, FixedUpdateMe or LateUpdateMe it
 * overrides, and its own Update, FixedUpdate and LateUpdate call those methods every frame. The
 * static entry points go through the last constructed UpdateManager, so one must exist before any
 * registering component wakes.
 */
using System.Reflection;
using UnityEngine;

public class OverridableMonoBehaviour : MonoBehaviour
{
	protected virtual void Awake()
	{
		// Awake and OnEnable both register; the containment check in AddItemToArray keeps the
		// second call from adding a duplicate.
		UpdateManager.AddItem(this);
	}

	protected virtual void OnEnable()
	{
		UpdateManager.AddItem(this);
	}

	protected virtual void OnDisable()
	{
		UpdateManager.RemoveSpecificItem(this);
	}

	protected virtual void OnDestroy()
	{
		UpdateManager.RemoveSpecificItem(this);
	}

	public virtual void UpdateMe() { }
	public virtual void FixedUpdateMe() { }
	public virtual void LateUpdateMe() { }
}

public class UpdateManager : MonoBehaviour
{
	private static UpdateManager instance = null;
	/// <summary>
	/// The arrays are rebuilt on every add or remove and become null once their last item is
	/// removed; the counts track their lengths.
	/// </summary>
	private OverridableMonoBehaviour[] regularArray = new OverridableMonoBehaviour[0];
	private OverridableMonoBehaviour[] fixedArray = new OverridableMonoBehaviour[0];
	private OverridableMonoBehaviour[] lateArray = new OverridableMonoBehaviour[0];
	private int regularUpdateArrayCount = 0;
	private int fixedUpdateArrayCount = 0;
	private int lateUpdateArrayCount = 0;

	/// <summary>
	/// When true, registered components are called even while their enabled flag is false.
	/// </summary>
	[SerializeField]
	private bool UpdateDisabledObjects = false;

	public UpdateManager()
	{
		instance = this;
	}

	public static void AddItem(OverridableMonoBehaviour behaviour)
	{
		instance.AddItemToArray(behaviour);
	}

	public static void RemoveSpecificItem(OverridableMonoBehaviour behaviour)
	{
		instance.RemoveSpecificItemFromArray(behaviour);
	}

	public static void RemoveSpecificItemAndDestroyIt(OverridableMonoBehaviour behaviour)
	{
		instance.RemoveSpecificItemFromArray(behaviour);
		Destroy(behaviour.gameObject);
	}

	private void AddItemToArray(OverridableMonoBehaviour behaviour)
	{
		// GetMethod finds the most-derived public declaration, so its DeclaringType differs from
		// the base class only when a subclass overrides UpdateMe.
		if (behaviour.GetType().GetMethod("UpdateMe").DeclaringType != typeof(OverridableMonoBehaviour))
		{
			if (CheckIfArrayContainsItem(regularArray, behaviour))
			{
				return;
			}

			regularArray = ExtendAndAddItemToArray(regularArray, behaviour);
			regularUpdateArrayCount++;
		}

		if (behaviour.GetType().GetMethod("FixedUpdateMe").DeclaringType != typeof(OverridableMonoBehaviour))
		{
			if (CheckIfArrayContainsItem(fixedArray, behaviour))
			{
				return;
			}

			fixedArray = ExtendAndAddItemToArray(fixedArray, behaviour);
			fixedUpdateArrayCount++;
		}

		if (behaviour.GetType().GetMethod("LateUpdateMe").DeclaringType != typeof(OverridableMonoBehaviour))
		{
			if (CheckIfArrayContainsItem(lateArray, behaviour))
			{
				return;
			}

			lateArray = ExtendAndAddItemToArray(lateArray, behaviour);
			lateUpdateArrayCount++;
		}
	}
	/// <summary>
	/// Copies into an array one longer and appends at the end, treating a null original as empty,
	/// so calls run in registration order.
	/// </summary>
	public OverridableMonoBehaviour[] ExtendAndAddItemToArray(OverridableMonoBehaviour[] original, OverridableMonoBehaviour itemToAdd)
	{
		int originalCount = original != null ? original.Length : 0;
		OverridableMonoBehaviour[] newArray = new OverridableMonoBehaviour[originalCount + 1];
		for (int i = 0; i < originalCount; i++)
		{
			newArray[i] = original[i];
		}

		newArray[newArray.Length - 1] = itemToAdd;

		return newArray;
	}

	private void RemoveSpecificItemFromArray(OverridableMonoBehaviour behaviour)
	{
		if (CheckIfArrayContainsItem(regularArray, behaviour))
		{
			regularArray = ShrinkAndRemoveItemFromArray(regularArray, behaviour);
			regularUpdateArrayCount--;
		}
		if (CheckIfArrayContainsItem(fixedArray, behaviour))
		{
			fixedArray = ShrinkAndRemoveItemFromArray(fixedArray, behaviour);
			fixedUpdateArrayCount--;
		}
		if (CheckIfArrayContainsItem(lateArray, behaviour))
		{
			lateArray = ShrinkAndRemoveItemFromArray(lateArray, behaviour);
			lateUpdateArrayCount--;
		}
	}

	public bool CheckIfArrayContainsItem(OverridableMonoBehaviour[] arrayToCheck, OverridableMonoBehaviour objectToCheckFor)
	{
		if (arrayToCheck == null)
		{
			return false;
		}

		foreach (OverridableMonoBehaviour element in arrayToCheck)
		{
			if (objectToCheckFor == element)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Expects itemToRemove to be present and builds an array one shorter without it; removing B
	/// from [A,B,C] writes A at 0, steps the index back at B, then writes C at 1, giving [A,C].
	/// Removing the only element returns null instead of an empty array.
	/// </summary>
	public OverridableMonoBehaviour[] ShrinkAndRemoveItemFromArray(OverridableMonoBehaviour[] original, OverridableMonoBehaviour itemToRemove)
	{
		int originalCount = original.Length;
		int newArrIndex = -1;
		OverridableMonoBehaviour[] newArray = new OverridableMonoBehaviour[originalCount - 1];
		if (newArray.Length < 1)
		{
			return null;
		}

		for (int i = 0; i < originalCount; i++)
		{
			newArrIndex++;
			if (original[i] == itemToRemove)
			{
				newArrIndex--;
			}
			else
			{
				if (newArrIndex < 0)
				{
					newArrIndex = 0;
				}
				newArray[newArrIndex] = original[i];
			}
		}

		return newArray;
	}

	// Update is called once per frame
	void Update()
	{
		if (regularUpdateArrayCount == 0)
		{
			return; // if the array has nothing to update, do nothing to save cpu cycles
		}
		// Loops up to the count rather than the array length; null entries, including destroyed
		// objects, are skipped.
		for (int i = 0; i < regularUpdateArrayCount; i++)
		{
			if (regularArray[i] != null)
			{
				if (regularArray[i].enabled || UpdateDisabledObjects)
				{
					regularArray[i].UpdateMe();
				}
			}
		}
	}

	private void FixedUpdate()
	{
		if (fixedUpdateArrayCount == 0)
		{
			return; // if the array has nothing to update, do nothing to save cpu cycles
		}
		for (int i = 0; i < fixedUpdateArrayCount; i++)
		{
			if (fixedArray[i] != null)
			{
				if (fixedArray[i].enabled || UpdateDisabledObjects)
				{
					fixedArray[i].FixedUpdateMe();
				}
			}
		}
	}

	private void LateUpdate()
	{
		if (lateUpdateArrayCount == 0)
		{
			return; // if the array has nothing to update, do nothing to save cpu cycles
		}
		for (int i = 0; i < lateUpdateArrayCount; i++)
		{
			if (lateArray[i] != null)
			{
				if (lateArray[i].enabled || UpdateDisabledObjects)
				{
					lateArray[i].LateUpdateMe();
				}
			}
		}
	}
}
