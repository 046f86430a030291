// Stand-in for DOTween: AppSettings and TouchEffectParameters only import its namespace DG.Tweening and call none of it, so the namespace alone is declared.
namespace DG.Tweening
{
}
