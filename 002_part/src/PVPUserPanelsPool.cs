/// <summary>
/// User-row pool that hides and unsubscribes each row before pooling it.
/// </summary>
public class PVPUserPanelsPool : ObjectPool<PVPUserPanel> {
	public override void ReturnObject(PVPUserPanel t) {
		t.CustomReset();
		base.ReturnObject(t);
	}
}
