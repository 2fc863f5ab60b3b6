/*
 * Plays the bus spray and part mount or unmount sounds on SoundsCommon's GUI source through the
 * manager's TryPlayOn; PlayBusPartMount picks the mount clip when isMounted is true and the
 * unmount clip otherwise.
 */
using UnityEngine;

public class SoundsBusUpgrade : MonoBehaviour
{
    [SerializeField] AudioClip soundBusSpray;
    [SerializeField] AudioClip soundBusPartMount;
    [SerializeField] AudioClip soundBusPartUnMount;

    SoundManager Manager { get { return SoundManager.Instance; } }
    public void PlayBusSpray()
    {
        Manager.TryPlayOn<SoundsCommon>(m =>
            Manager.PlaySound(m.SourceGuiAddit, soundBusSpray));
    }
    public void PlayBusPartMount(bool isMounted)
    {
        Manager.TryPlayOn<SoundsCommon>(m =>
            Manager.PlaySound(m.SourceGuiAddit, isMounted ? soundBusPartMount : soundBusPartUnMount));
    }
}
