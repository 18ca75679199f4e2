namespace Prinonor.Common.Views
{
  /// <summary>
  /// A service that needs to know when its view respective VC is about to disappear or appear. 
  /// </summary>
  public interface IVisibilityAgnostic
  {
    /// <summary>
    /// Run in View{DidAppear}
    /// </summary>
    void BecameVisible(object state = null);

    /// <summary>
    /// Run in View{WillDisappear}
    /// </summary>
    void BecameInvisible(object state = null);
  }
}
