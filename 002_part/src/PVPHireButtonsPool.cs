/// <summary>
/// Hire-button pool that clears each button's creature and data before pooling it.
/// </summary>
public class PVPHireButtonsPool : ObjectPool<PVPHireButton> {

	public override void ReturnObject(PVPHireButton t) {
		t.SetValue(CreatureTemplate.CreatureType.None, null);
		base.ReturnObject(t);
	}
}
