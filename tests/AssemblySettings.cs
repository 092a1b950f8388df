// The tests share machine-wide state (Mono's registry, CommonApplicationData, the branding DLL that each
// BrandingContainer loads), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
