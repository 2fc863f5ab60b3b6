/*
 * Base component for a piece of shop content. Awake builds an APshopContentController from the
 * serialized InitInfo, and OnEnable and OnDisable pass the enabled state on to it. An optional
 * lights overlay fades out when PrepareToHide is called. The nested enum and relation class let
 * the inspector pair a content type with a content instance.
 */
using DG.Tweening;
using UnityEngine;

public class AssistantPackShopContent : MonoBehaviour {
    [SerializeField] private APshopContentController.InitInfo info;
    [SerializeField] private PrefabInstance prefabInstanceLights;

    private CanvasGroup lights;

    protected APshopContentController ContentController { get; set; }
    protected APshopContentController.InitInfo InitInfo { get { return info; } }

    protected virtual void Awake() {
        ContentController = new APshopContentController();
        ContentController.Init(InitInfo);

        // The lights are optional; without them PrepareToHide does nothing.
        if (prefabInstanceLights != null) {
            lights = prefabInstanceLights.GetInstance<CanvasGroup>();
        }
    }

    protected virtual void OnEnable() {
        ContentController.Enabled();
    }

    protected virtual void OnDisable() {
        ContentController.Disabled();
    }

    public virtual void PrepareToHide() {
        if (lights != null) {
            // The 0.4s fade is started but not waited for, and nothing is deactivated here.
            lights.DOFade(0, 0.4f);
        }
    }

    public enum ContentType
    {
        none,
        starterPack,
        swatShopBundle,
        circusShopBundle,
        coinsShopBundle,
        premShopBundle
    }

    [System.Serializable]
    public class ShopContent_relation {
        [SerializeField] private ContentType contentType;
        [SerializeField] private AssistantPackShopContent content;

        public ContentType ContentType {
            get {
                return contentType;
            }
        }

        public AssistantPackShopContent Content {
            get {
                return content;
            }
        }
    }

}
