public interface IInteractable
{
    bool CanInteract();
    void OnHover();
    void OnPress();
}
