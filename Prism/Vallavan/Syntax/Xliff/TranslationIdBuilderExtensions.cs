/*
 * Builds an object pool of TranslationIdBuilder instances governed by
 * TranslationIdBuilderPoolPolicy.
 */
using Microsoft.Extensions.ObjectPool;

namespace Vallavan.Syntax.Xliff;
public static class TranslationIdBuilderExtensions {
    public static ObjectPool<TranslationIdBuilder> CreateIdBuilderPool() => new DefaultObjectPoolProvider().Create(new TranslationIdBuilderPoolPolicy());
}
