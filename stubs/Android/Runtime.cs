// Stands in for Android.Runtime (Mono.Android): GeneratedEnumAttribute and JniHandleOwnership.
namespace Android.Runtime;

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
public sealed class GeneratedEnumAttribute : Attribute
{
}

public enum JniHandleOwnership
{
	DoNotTransfer = 0,
	TransferLocalRef = 1,
	TransferGlobalRef = 2,
}
