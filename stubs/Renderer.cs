// Stand-in for the renderer: Direct3D 11, DXGI, DirectWrite and the HLSL compiler are Windows' own
// libraries and do not load here. These classes take the game's calls and draw nothing. The compiler
// reads the shader file and reports an entry point that the file does not define; it compiles nothing.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SharpDX.Direct3D;
using SharpDX.DXGI;

namespace SharpDX
{
    /// <summary>Base of the stand-in objects: an interface or a parent asked for is a new stand-in.</summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Unlike SharpDX, which asks the COM object for the interface and throws when it is not
        /// supported, this stub never fails and returns a fresh, unconnected object of any type
        /// asked for.
        /// </summary>
        public T QueryInterface<T>() where T : new() => new T();
        public T GetParent<T>() where T : new() => new T();
        /// <summary>
        /// Dispose here releases nothing, where SharpDX releases the COM reference.
        /// </summary>
        public void Dispose() { }
    }
}

namespace SharpDX.D3DCompiler
{
    public class CompilationResult : StandIn
    {
        public byte[] Bytecode;
        public string Message;

        public static implicit operator byte[](CompilationResult result) => result.Bytecode;
    }

    public static class ShaderBytecode
    {
        /// <summary>The file's bytes stand as the bytecode; a file without the entry point gives none.</summary>
        public static CompilationResult CompileFromFile(string fileName, string entryPoint, string profile)
        {
            var source = File.ReadAllBytes(fileName);
            var text = Encoding.UTF8.GetString(source);
            // Only the entry point's name followed by an opening bracket is searched for, anywhere
            // in the file. The real compiler turns HLSL into bytecode for the profile, while this
            // stub ignores the profile except in the message.
            if (Regex.IsMatch(text, @"\b" + Regex.Escape(entryPoint) + @"\s*\("))
                return new CompilationResult { Bytecode = source };
            return new CompilationResult { Message = $"{fileName}: entry point '{entryPoint}' ({profile}) is not defined" };
        }
    }
}

namespace SharpDX.DXGI
{
    public enum Format { R32G32B32A32_Float, R32G32_Float, R8G8B8A8_UNorm, B8G8R8A8_UNorm, D32_Float_S8X24_UInt }
    public enum Scaling { Stretch }
    public enum SwapEffect { Discard }
    public enum DisplayModeScaling { Centered }
    [Flags] public enum Usage { BackBuffer = 1, RenderTargetOutput = 2 }
    [Flags] public enum SwapChainFlags { AllowModeSwitch = 1 }
    [Flags] public enum WindowAssociationFlags { IgnoreAltEnter = 1 }
    [Flags] public enum PresentFlags { None = 0 }

    public struct SampleDescription
    {
        public int Count, Quality;

        public SampleDescription(int count, int quality) { Count = count; Quality = quality; }
    }

    public struct Rational
    {
        public int Numerator, Denominator;

        public Rational(int numerator, int denominator) { Numerator = numerator; Denominator = denominator; }
    }

    public struct SwapChainDescription1
    {
        public int Width, Height, BufferCount;
        public Format Format;
        public bool Stereo;
        public SampleDescription SampleDescription;
        public Usage Usage;
        public Scaling Scaling;
        public SwapEffect SwapEffect;
        public SwapChainFlags Flags;
    }

    public struct SwapChainFullScreenDescription
    {
        public Rational RefreshRate;
        public DisplayModeScaling Scaling;
        public bool Windowed;
    }

    public class Factory : StandIn { public void MakeWindowAssociation(IntPtr windowHandle, WindowAssociationFlags flags) { } }
    public class Factory2 : Factory { }
    public class Adapter : StandIn { }
    public class Device2 : StandIn { public Adapter Adapter => new Adapter(); }

    public class SwapChain1 : StandIn
    {
        /// <summary>
        /// Nothing is created for the window here, where DXGI builds a swap chain.
        /// </summary>
        public SwapChain1(Factory2 factory, StandIn device, IntPtr windowHandle, ref SwapChainDescription1 description,
            SwapChainFullScreenDescription? fullScreenDescription = null, object restrictToOutput = null) { }

        public void Present(int syncInterval, PresentFlags flags) { }
    }
}

namespace SharpDX.Direct3D11
{
    [Flags] public enum BindFlags { VertexBuffer = 1, ConstantBuffer = 2, ShaderResource = 4, DepthStencil = 8 }
    [Flags] public enum CpuAccessFlags { None = 0 }
    [Flags] public enum ResourceOptionFlags { None = 0 }
    [Flags] public enum DeviceCreationFlags { SingleThreaded = 1, BgraSupport = 2 }
    [Flags] public enum DepthStencilClearFlags { Depth = 1, Stencil = 2 }
    public enum ResourceUsage { Default, Immutable }
    public enum DepthStencilViewDimension { Texture2D, Texture2DMultisampled }
    public enum Comparison { Less, Always }
    public enum DepthWriteMask { All }
    public enum StencilOperation { Keep, Increment }
    public enum TextureAddressMode { Wrap }
    public enum Filter { MinMagMipLinear }

    public struct Texture2DDescription
    {
        public int Width, Height, ArraySize, MipLevels;
        public Format Format;
        public SampleDescription SampleDescription;
        public BindFlags BindFlags;
        public ResourceUsage Usage;
        public ResourceOptionFlags OptionFlags;
        public CpuAccessFlags CpuAccessFlags;
    }

    public struct DepthStencilViewDescription { public DepthStencilViewDimension Dimension; }

    public struct DepthStencilOperationDescription
    {
        public Comparison Comparison;
        public StencilOperation DepthFailOperation, FailOperation, PassOperation;
    }

    public struct DepthStencilStateDescription
    {
        public bool IsDepthEnabled, IsStencilEnabled;
        public Comparison DepthComparison;
        public DepthWriteMask DepthWriteMask;
        public byte StencilReadMask, StencilWriteMask;
        public DepthStencilOperationDescription FrontFace, BackFace;
    }

    public struct SamplerStateDescription
    {
        public TextureAddressMode AddressU, AddressV, AddressW;
        public Filter Filter;
    }

    public struct RasterizerStateDescription
    {
        public bool IsFrontCounterClockwise;

        /// <summary>
        /// The stub gives an all-zero description, where SharpDX's Default() sets solid fill,
        /// back-face culling and depth clipping.
        /// </summary>
        public static RasterizerStateDescription Default() => new RasterizerStateDescription();
    }

    public struct InputElement { public InputElement(string name, int index, Format format, int offset, int slot) { } }
    public struct VertexBufferBinding { public VertexBufferBinding(Buffer buffer, int stride, int offset) { } }

    public class Device : StandIn
    {
        public Device() { }
        public Device(DriverType driverType, DeviceCreationFlags flags, params FeatureLevel[] featureLevels) { }

        /// <summary>
        /// Each read here gives a new context with new stage objects, where SharpDX returns the
        /// device's one cached immediate context, so stage properties set through one read are not
        /// seen by the next.
        /// </summary>
        public DeviceContext ImmediateContext => new DeviceContext();
    }

    public class Device1 : Device { }
    public class Resource : StandIn { }

    public class Texture2D : Resource
    {
        public Texture2D() { }
        public Texture2D(Device device, Texture2DDescription description, params DataRectangle[] data) { }

        public static T FromSwapChain<T>(SwapChain1 swapChain, int index) where T : Resource, new() => new T();
    }

    public class Buffer : Resource
    {
        public Buffer(Device device, int sizeInBytes, ResourceUsage usage, BindFlags bindFlags, CpuAccessFlags cpuAccessFlags,
            ResourceOptionFlags optionFlags, int structureByteStride) { }

        /// <summary>
        /// The data array is used only for its length, where SharpDX uploads it to the new buffer.
        /// </summary>
        public static Buffer Create<T>(Device device, BindFlags bindFlags, T[] data) where T : struct =>
            new Buffer(device, Utilities.SizeOf<T>() * data.Length, ResourceUsage.Default, bindFlags, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
    }

    public class ShaderResourceView : StandIn { public ShaderResourceView(Device device, Resource resource) { } }
    public class RenderTargetView : StandIn { public RenderTargetView(Device device, Resource resource) { } }
    public class DepthStencilView : StandIn { public DepthStencilView(Device device, Resource resource, DepthStencilViewDescription description) { } }
    public class DepthStencilState : StandIn { public DepthStencilState(Device device, DepthStencilStateDescription description) { } }
    public class RasterizerState : StandIn { public RasterizerState(Device device, RasterizerStateDescription description) { } }
    public class SamplerState : StandIn { public SamplerState(Device device, SamplerStateDescription description) { } }
    public class VertexShader : StandIn { public VertexShader(Device device, byte[] bytecode) { } }
    public class PixelShader : StandIn { public PixelShader(Device device, byte[] bytecode) { } }
    public class InputLayout : StandIn { public InputLayout(Device device, byte[] bytecode, InputElement[] elements) { } }

    public class DeviceContext : StandIn
    {
        public InputAssemblerStage InputAssembler { get; } = new InputAssemblerStage();
        public RasterizerStage Rasterizer { get; } = new RasterizerStage();
        public OutputMergerStage OutputMerger { get; } = new OutputMergerStage();
        public ShaderStage<VertexShader> VertexShader { get; } = new ShaderStage<VertexShader>();
        public ShaderStage<PixelShader> PixelShader { get; } = new ShaderStage<PixelShader>();

        public void ClearRenderTargetView(RenderTargetView view, Color color) { }
        public void ClearDepthStencilView(DepthStencilView view, DepthStencilClearFlags flags, float depth, byte stencil) { }
        public void UpdateSubresource<T>(ref T data, Resource resource) where T : struct { }
        public void Draw(int vertexCount, int startVertexLocation) { }
    }

    public class DeviceContext1 : DeviceContext { }

    public class InputAssemblerStage
    {
        public InputLayout InputLayout { get; set; }
        public PrimitiveTopology PrimitiveTopology { get; set; }

        public void SetVertexBuffers(int slot, VertexBufferBinding binding) { }
    }

    public class RasterizerStage
    {
        public RasterizerState State { get; set; }

        public void SetViewport(ViewportF viewport) { }
    }

    public class OutputMergerStage
    {
        public DepthStencilState DepthStencilState { get; set; }

        public void SetRenderTargets(DepthStencilView depthStencilView, RenderTargetView renderTargetView) { }
    }

    public class ShaderStage<T>
    {
        public void Set(T shader) { }
        public void SetConstantBuffer(int slot, Buffer buffer) { }
        public void SetShaderResource(int slot, ShaderResourceView view) { }
        public void SetSampler(int slot, SamplerState sampler) { }
    }
}

namespace SharpDX.DirectWrite
{
    public class Factory : StandIn { }
    public class TextFormat : StandIn { public TextFormat(Factory factory, string fontFamilyName, float fontSize) { } }
}
