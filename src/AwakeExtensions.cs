/*
 * Calls Awake on each container aspect that implements IAwake, in the order Aspects yields them;
 * other aspects are skipped.
 */
using SyleRel.AspectContainer;
using UnityEngine;

public static class AwakeExtensions
{
    static public void Awake(this IContainer container)
    {
        foreach (var aspect in container.Aspects())
        {
            var awakeAspect = aspect as IAwake;
            if (awakeAspect != null)
            {
                awakeAspect.Awake();
            }
        }
    }
}
