// Stand-in for the billing library Unibill (namespace Unibill.Impl): the store the build targets.
namespace Unibill.Impl {
	public enum BillingPlatform {
		GooglePlay,
		Amazon,
		AmazonAppstore
	}
}
