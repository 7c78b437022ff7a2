/*
 * Runs a falling-block puzzle game drawn with Direct3D 11 through SharpDX, where every visible
 * square is the same textured 36-vertex cube placed by a position written into a constant buffer.
 * Main builds the device, swap chain, depth buffer, shaders compiled from multishader.hlsl and the
 * texture, and binds them once. It then sets up the piece shapes and digit patterns and hands
 * control to RenderLoop.Run with RenderFrame. Each frame RenderFrame advances the falling piece
 * from a Stopwatch, applies queued turns and drops, fixes landed pieces into the 10×18 Map grid
 * and calls Points to clear full rows. OnKeyPress is raised from the same message pump and changes
 * only the shared fields pos, rot, down, Map and the Stopwatch that RenderFrame reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SharpDX;
using SharpDX.Mathematics;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using SharpDX.IO;
using SharpDX.Windows;
using SharpDX.WIC;
using SharpDX.DirectWrite;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using Device1 = SharpDX.Direct3D11.Device1;
using Device2 = SharpDX.DXGI.Device2;
using Factory = SharpDX.DXGI.Factory;
using Factory2 = SharpDX.DXGI.Factory2;
namespace ConsoleApp3
{
    /// <summary>
    /// RenderFrame is handed to RenderLoop as a parameterless callback, so everything it needs
    /// lives in static fields, which OnKeyPress shares.
    /// </summary>
    class Program
    {
        //create all needed objects
        static Device1 device;
        /// <summary>
        /// Immediate context of the device; the bindings made once in Main stay in force on it for
        /// every frame, and every Draw in RenderFrame goes through it.
        /// </summary>
        static DeviceContext1 context;
        /// <summary>
        /// View of swap chain buffer 0, cleared at the start of each frame.
        /// </summary>
        static RenderTargetView renderTargetView;
        static DepthStencilView depthstencilview;
        /// <summary>
        /// CPU-side copy of the per-cube constants; its Pos field is overwritten and copied into
        /// constantbuffer before each Draw.
        /// </summary>
        static ShaderBuffer shaderbuffer;
        /// <summary>
        /// Sized for nine Vector4 values (9 × 16 = 144 bytes, a multiple of 16 as constant buffers
        /// require); Default usage without CPU access means it is filled with UpdateSubresource
        /// rather than by mapping.
        /// </summary>
        static Buffer constantbuffer;
        static SwapChain1 swapchain;
        /// <summary>
        /// Sets up the pipeline, runs the game until the window closes, then releases resources; if
        /// shader compilation fails it skips all setup, disposes the device and waits for Enter so
        /// the compiler messages stay readable.
        /// </summary>
        static void Main(string[] args)
        {
            //start check is resource file good
            bool errors = false;
            // Relative path, so the shader is looked up in the process's working directory;
            // test.png below is resolved the same way.
            var filepath = "./multishader.hlsl";
            // Four samples per pixel at quality 0; both the swap chain and the depth texture use
            // this value because a render target and depth buffer bound together must share their
            // sample count.
            var sampleDescription = new SampleDescription(4, 0);
            // Resizing is turned off because the swap chain, depth buffer and viewport are sized
            // once from Width and Height and never rebuilt.
            var form = new RenderForm("own form"); form.Width = 800; form.Height = 800; form.AllowUserResizing = false;
            var rasterizerdescription = RasterizerStateDescription.Default();
            // Counter-clockwise triangles count as front faces; with the default back-face culling
            // the cube's vertex order must follow this for its visible faces to be drawn.
            rasterizerdescription.IsFrontCounterClockwise = true;
            // One multisampled back buffer with the Discard swap effect; flip-model swap effects
            // do not accept multisampled buffers, so Discard goes with the 4-sample description.
            var swapchaindescription = new SwapChainDescription1()
            {
                Width = form.Width,
                Height = form.Height,
                BufferCount = 1,
                Flags = SwapChainFlags.AllowModeSwitch,
                Format = Format.B8G8R8A8_UNorm,
                SampleDescription = sampleDescription,
                Scaling = Scaling.Stretch,
                SwapEffect = SwapEffect.Discard,
                Usage = Usage.RenderTargetOutput|Usage.BackBuffer,
                Stereo = false
            };
            // Starts windowed; refresh rate and centred scaling only matter on a switch to full
            // screen, which the IgnoreAltEnter association set later blocks from the keyboard.
            var swapchainfulldescription = new SwapChainFullScreenDescription()
            {
                RefreshRate = new Rational(60, 1),
                Scaling = DisplayModeScaling.Centered,
                Windowed = true
            };
            // Depth buffer with the back buffer's size and sample description;
            // D32_Float_S8X24_UInt gives a 32-bit float depth plus 8 stencil bits.
            var texturedepthdescription = new Texture2DDescription
            {
                Width = form.Width,
                Height = form.Height,
                ArraySize = 1,
                MipLevels = 1,
                Format = Format.D32_Float_S8X24_UInt,
                SampleDescription = sampleDescription,
                BindFlags = BindFlags.DepthStencil,
                Usage = ResourceUsage.Default,
                OptionFlags = ResourceOptionFlags.None,
                CpuAccessFlags = CpuAccessFlags.None,
            };
            // The view dimension has to agree with the texture: a texture with more than one
            // sample needs Texture2DMultisampled, which is the branch taken with Count 4.
            var depthstencilviewdescription = new DepthStencilViewDescription
            {
                Dimension = (sampleDescription.Count > 1 || sampleDescription.Quality > 0) ? //check is it multisample
                                DepthStencilViewDimension.Texture2DMultisampled : //we use it if multisample
                                DepthStencilViewDimension.Texture2D //else use simple
            };
            // Less with full depth writes keeps the nearest cube at each pixel; since
            // IsStencilEnabled is false, the stencil masks and face operations here have no
            // effect.
            var depthstencildescription = new DepthStencilStateDescription
            {
                IsDepthEnabled = true,
                IsStencilEnabled = false,
                DepthComparison = Comparison.Less,
                DepthWriteMask = DepthWriteMask.All,
                StencilReadMask = 0xff,
                StencilWriteMask = 0xff,
                FrontFace = new DepthStencilOperationDescription
                {
                    Comparison = Comparison.Always,
                    DepthFailOperation = StencilOperation.Keep,
                    FailOperation = StencilOperation.Keep,
                    PassOperation = StencilOperation.Increment
                },
                BackFace = new DepthStencilOperationDescription
                {
                    Comparison = Comparison.Always,
                    DepthFailOperation = StencilOperation.Keep,
                    FailOperation = StencilOperation.Keep,
                    PassOperation = StencilOperation.Increment
                }
            };
            //we should select featurelevel
            FeatureLevel[] fllist = { FeatureLevel.Level_11_0, FeatureLevel.Level_11_1 };
            //texturesampler doesn`t have bordercolor in params
            var samplerdescription = new SamplerStateDescription
            {
                AddressU = TextureAddressMode.Wrap,
                AddressV = TextureAddressMode.Wrap,
                AddressW = TextureAddressMode.Wrap,
                Filter = Filter.MinMagMipLinear
            };
            // Feature levels in fllist are tried in array order, so Level_11_0 is chosen whenever
            // the hardware supports it; SingleThreaded fits because every call is made from this
            // one thread.
            Device basedevice = new Device(DriverType.Hardware, DeviceCreationFlags.SingleThreaded|DeviceCreationFlags.BgraSupport, fllist);
            // Device1 and DeviceContext1 are queried from the base device; basedevice and device
            // are separate wrappers, and both are disposed at the end.
            device = basedevice.QueryInterface<Device1>();
            context = basedevice.ImmediateContext.QueryInterface<DeviceContext1>();
            //to compile shader use ShaderBytecode class
            var vertexshaderbytecode = ShaderBytecode.CompileFromFile(filepath, "VMain", "vs_5_0");
            // Both entry points come from the same file and are compiled for shader model 5.0.
            var pixelshaderbytecode = ShaderBytecode.CompileFromFile(filepath, "PMain", "ps_5_0");
            //if sharpdx can`t compile shader - bytecode will be null and above we set errors to true
            if (pixelshaderbytecode.Bytecode == null || vertexshaderbytecode.Bytecode == null)
            {
                // On failure the compiler messages are printed, and errors skips everything after
                // this point except disposal and the final ReadLine.
                System.Console.WriteLine("Shader was failed to compile");
                System.Console.WriteLine("Vertex Shader  " + vertexshaderbytecode.Message);
                System.Console.WriteLine("Pixel shader  " + pixelshaderbytecode.Message);
                errors = true;
            }
            //if errors is false we continue
            if (errors == false)
            {
                //create vertex and pixel shaders for direct3d
                var vertexShader = new VertexShader(device, vertexshaderbytecode);
                // The vertex shader bytecode is also given to the input layout, which is checked
                // against that shader's input signature; offsets 0, 16 and 32 mean a 16-byte
                // position, a 16-byte colour and an 8-byte texture coordinate, the field order
                // VertexUV must have.
                var pixelShader = new PixelShader(device, pixelshaderbytecode);
                //to load data we should create inputlayout, who describes layout for data put over inputassembler
                var inputlayout = new InputLayout(device, vertexshaderbytecode, new[] 
                {
                    new InputElement("SV_Position", 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 0, 0),
                    new InputElement("COLOR", 0, SharpDX.DXGI.Format.R32G32B32A32_Float, 16, 0),
                    new InputElement("TEXCOORD", 0, SharpDX.DXGI.Format.R32G32_Float, 32, 0)
                });
                //device - abstraction, dxgi device - physical adapter
                var dxgidevice = basedevice.QueryInterface<Device2>();
                //parent of parent of devicecontext is factory2, to create it - we use adapter from devicecontext
                var dxgifactory = dxgidevice.Adapter.GetParent<Factory2>();
                //create swapchain
                swapchain = new SwapChain1(dxgifactory, device, form.Handle, ref swapchaindescription, swapchainfulldescription,null);
                //texture comes from swapchain
                var _backBuffer = Texture2D.FromSwapChain<Texture2D>(swapchain, 0);
                //depth stencil buffer texture
                var depthStencilBuffer = new Texture2D(device, texturedepthdescription);
                //constant buffer creates on gpu side. that`s how we can update values of variables
                constantbuffer = new Buffer(device, Utilities.SizeOf<Vector4>()*9, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, 0);
                shaderbuffer = new ShaderBuffer(true);
                // OpenTexture creates the texture immutable, so it cannot change after this; the
                // pixel shader reads it through resourceview and sampler in slot 0.
                var texture = OpenTexture(device, "./test.png");
                var resourceview = new ShaderResourceView(device, texture);
                // Wrap repeats the texture for coordinates outside 0–1, and MinMagMipLinear blends
                // neighbouring texels.
                var sampler = new SamplerState(device, samplerdescription);
                //fill data in struct
				VertexUV[] Vertices = new VertexUV[]
				{
					new VertexUV(new Vector4(-0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
 
					new VertexUV(new Vector4(-0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
 
					new VertexUV(new Vector4(-0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.8f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.8f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.8f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4(-0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.8f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4( 0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.8f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.8f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
 
					new VertexUV(new Vector4(-0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
 
					new VertexUV(new Vector4(-0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4(-0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4(-0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4(-0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.0f, 0.0f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
 
					new VertexUV(new Vector4( 0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.8f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4( 0.5f, -0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.8f, 1.0f), new Vector2(0.2578125f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.8f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f, -0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.8f, 1.0f), new Vector2(0.2578125f, 0.37402344f)),
					new VertexUV(new Vector4( 0.5f, -0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.8f, 1.0f), new Vector2(0.49902344f, 0.61621094f)),
					new VertexUV(new Vector4( 0.5f,  0.5f,  0.5f, 1.0f), new Vector4(0.0f, 0.8f, 0.8f, 1.0f), new Vector2(0.49902344f, 0.37402344f)),
				};

				// The 36 vertices (six faces, two triangles each, three vertices per triangle)
				// form one unit cube centred on the origin; every Draw(36, 0) in the game draws
				// this buffer, and only the constant buffer contents differ between draws.
				var vertexbufferbinding = new VertexBufferBinding(Buffer.Create<VertexUV>(device, BindFlags.VertexBuffer, Vertices), Utilities.SizeOf<VertexUV>(), 0);
                //create depth stencil state
                depthstencilview = new DepthStencilView(device, depthStencilBuffer, depthstencilviewdescription);
                var depthstencilstate = new DepthStencilState(device, depthstencildescription);
                //create rasterizer state
                var rasterizerState = new RasterizerState(device, rasterizerdescription);
                //create renderTargetView from backbuffer texture
                renderTargetView = new RenderTargetView(device, _backBuffer);
				// Covers the whole 800×800 window, the same size as the swap chain.
				var viewport = new ViewportF(0, 0, form.Width, form.Height);
				// RenderFrame never rebinds anything set here, so these bindings stay in force for
				// every frame.
				context.InputAssembler.SetVertexBuffers(0, vertexbufferbinding);
                context.Rasterizer.SetViewport(viewport);
                context.Rasterizer.State = rasterizerState;
                context.OutputMerger.SetRenderTargets(depthstencilview, renderTargetView);
                context.OutputMerger.DepthStencilState = depthstencilstate;
                context.InputAssembler.InputLayout = inputlayout;
                // Only the vertex shader receives the constant buffer, in slot 0, so each cube's
                // Pos reaches the GPU there.
                context.VertexShader.SetConstantBuffer(0, constantbuffer);
                context.VertexShader.Set(vertexShader);
                context.PixelShader.Set(pixelShader);
                context.PixelShader.SetShaderResource(0, resourceview);
                context.PixelShader.SetSampler(0, sampler);
                // Every three of the 36 vertices form an independent triangle.
                context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
                //set window renderership 
                swapchain.GetParent<Factory>().MakeWindowAssociation(form.Handle, WindowAssociationFlags.IgnoreAltEnter);
                // Because of the IgnoreAltEnter association just above, DXGI will not switch to
                // full screen on Alt+Enter; the form is shown before the loop starts presenting to
                // it.
                form.Show();
                var textformat = new TextFormat(new SharpDX.DirectWrite.Factory(), "Segoe UI", 24);
                // Y is computed from this stopwatch every frame, so starting, stopping or
                // restarting it directly moves, freezes or resets the falling piece.
                Timer = Stopwatch.StartNew();
                // Ticks per row: RenderFrame sets Y to ElapsedTicks / 1000000, so the piece falls
                // one row per million Stopwatch ticks, a real time that depends on
                // Stopwatch.Frequency.
                Gamespeed = 1000000;
                Score = 0;
                // Landed blocks: the first index is the column 0–9, the second the row 0–17 with
                // row 0 at the bottom, as the drawing offsets in RenderFrame show.
                Map = new bool[10, 18];
                //инициализация координат всех фигур
                Figures = new List<Cube>[6];
                for (int i = 0; i < Figures.Length; i++)
                {
                    Figures[i] = new List<Cube>();
                }
                Figures[0].Add(new Cube(-1, 1));
                Figures[0].Add(new Cube(0, 1));
                Figures[0].Add(new Cube(1, 1));
                Figures[0].Add(new Cube(-1, 0));
                Figures[1].Add(new Cube(-1, 1));
                Figures[1].Add(new Cube(0, 1));
                Figures[1].Add(new Cube(1, 1));
                Figures[1].Add(new Cube(0, 0));
                Figures[2].Add(new Cube(-1, 0));
                Figures[2].Add(new Cube(0, 0));
                Figures[2].Add(new Cube(-1, 1));
                Figures[2].Add(new Cube(0, 1));
                Figures[3].Add(new Cube(-1, 1));
                Figures[3].Add(new Cube(0, 1));
                Figures[3].Add(new Cube(1, 1));
                Figures[3].Add(new Cube(2, 1));
                Figures[4].Add(new Cube(-1, 1));
                Figures[4].Add(new Cube(0, 1));
                Figures[4].Add(new Cube(1, 1));
                Figures[4].Add(new Cube(1, 0));
                Figures[5].Add(new Cube(-1, 1));
                Figures[5].Add(new Cube(0, 1));
                Figures[5].Add(new Cube(1, 1));
                Figures[5].Add(new Cube(-1, 0));
                random = new Random();
                // Random.Next excludes its upper bound, so next is 0 to 4 and never selects entry
                // 5, the falling piece itself.
                next = random.Next(0, 5);
                // pos is the falling piece's horizontal shift, rot counts turns requested since
                // the last frame, and down asks for a hard drop; OnKeyPress sets all three and
                // RenderFrame consumes them.
                pos = 0;
                rot = 0;
                Y = 0;
                down = false;
                // Input is read through KeyPress, so the handler OnKeyPress sees characters, not key codes.
                form.KeyPress += OnKeyPress;
                // Scratch list that AddRotatedCube fills with one candidate turn.
                Rotated = new List<Cube>();
                // The stopwatch is already running from StartNew, so this call has no effect.
                Timer.Start();
                //создание списка для отображения счета
                Display = new List<Cube>[10];
                for (int i = 0; i < Display.Length; i++)
                {
                    Display[i] = new List<Cube>();
                }
                // Example for 0: filling the middle column at rows -1, 0 and 1 leaves the outer
                // ring of the 3×5 box empty, which reads as a zero.
                Display[0].Add(new Cube(0, 1));
                Display[0].Add(new Cube(0, 0));
                Display[0].Add(new Cube(0, -1));

                // For 1 the left and middle columns are filled completely, leaving only the right
                // column empty.
                Display[1].Add(new Cube(-1, 2));
                Display[1].Add(new Cube(-1, 1));
                Display[1].Add(new Cube(-1, 0));
                Display[1].Add(new Cube(-1, -1));
                Display[1].Add(new Cube(-1, -2));
                Display[1].Add(new Cube(0, 2));
                Display[1].Add(new Cube(0, 1));
                Display[1].Add(new Cube(0, 0));
                Display[1].Add(new Cube(0, -1));
                Display[1].Add(new Cube(0, -2));

                Display[2].Add(new Cube(-1, 1));
                Display[2].Add(new Cube(0, 1));
                Display[2].Add(new Cube(0, -1));
                Display[2].Add(new Cube(1, -1));

                Display[3].Add(new Cube(-1, 1));
                Display[3].Add(new Cube(0, 1));
                Display[3].Add(new Cube(-1, -1));
                Display[3].Add(new Cube(0, -1));

                Display[4].Add(new Cube(0, 1));
                Display[4].Add(new Cube(0, 2));
                Display[4].Add(new Cube(-1, -1));
                Display[4].Add(new Cube(0, -1));
                Display[4].Add(new Cube(-1, -2));
                Display[4].Add(new Cube(0, -2));

                Display[5].Add(new Cube(0, 1));
                Display[5].Add(new Cube(1, 1));
                Display[5].Add(new Cube(-1, -1));
                Display[5].Add(new Cube(0, -1));

                Display[6].Add(new Cube(0, 1));
                Display[6].Add(new Cube(1, 1));
                Display[6].Add(new Cube(0, -1));

                Display[7].Add(new Cube(-1, 1));
                Display[7].Add(new Cube(-1, 0));
                Display[7].Add(new Cube(-1, -1));
                Display[7].Add(new Cube(-1, -2));
                Display[7].Add(new Cube(0, 1));
                Display[7].Add(new Cube(0, 0));
                Display[7].Add(new Cube(0, -1));
                Display[7].Add(new Cube(0, -2));

                // For 8 only two middle cells are filled, leaving two enclosed gaps.
                Display[8].Add(new Cube(0, 1));
                Display[8].Add(new Cube(0, -1));

                Display[9].Add(new Cube(0, 1));
                Display[9].Add(new Cube(-1, -1));
                Display[9].Add(new Cube(0, -1));
                //start rendering with RenderForm - Run 
                RenderLoop.Run(form, RenderFrame);
                //dispose all used objects
                dxgidevice.Dispose();
                // RenderLoop.Run returns when the form is closed, and the resources are released
                // after it.
                depthStencilBuffer.Dispose();
                _backBuffer.Dispose();
                constantbuffer.Dispose();
                resourceview.Dispose();
                texture.Dispose();
                sampler.Dispose();
                renderTargetView.Dispose();
                rasterizerState.Dispose();
                depthstencilstate.Dispose();
                depthstencilview.Dispose();
                swapchain.Dispose();
                dxgifactory.Dispose();
                pixelShader.Dispose();
                vertexShader.Dispose();
            }
            //dispose all objects we created
            basedevice.Dispose();
            // device was obtained by QueryInterface and holds its own reference, so it is released
            // separately from basedevice.
            device.Dispose();
            pixelshaderbytecode.Dispose();
            vertexshaderbytecode.Dispose();
            //finish check for resource file states
            if (errors)
            {
                // Keeps the console open after a compile failure until Enter is pressed.
                Console.ReadLine();
            }
        }
        //creates texture from file
		static Texture2D OpenTexture(Device1 devicein, string filename)
		{
            //imagingfactory uses for define directory where file placed
			var imagingFactory = new ImagingFactory2();
            //from file in directory we load texture
			BitmapDecoder decoder = new BitmapDecoder(imagingFactory, filename, DecodeOptions.CacheOnDemand);
            //convert in right format
			var formatconverter = new FormatConverter(imagingFactory);
			// Only the first frame of the file is used, converted to 32-bit premultiplied RGBA so
			// its byte order fits the R8G8B8A8_UNorm texture created below.
			formatconverter.Initialize(decoder.GetFrame(0), PixelFormat.Format32bppPRGBA);
            //stride - size in bytes
			var stride = (formatconverter.Size.Width * 4);
			// Holds the whole image: a 256×256 file, for example, gives a stride of 1024 bytes and
			// a 262144-byte stream, which CopyPixels then fills.
			var datastream = new DataStream(formatconverter.Size.Height * stride, true, true);
            //copy texture from structure to datastream
			formatconverter.CopyPixels(stride, datastream);
            //create texture
			var t2ddesc = new Texture2DDescription()
			{
				Width = formatconverter.Size.Width,
				Height = formatconverter.Size.Height,
				ArraySize = 1,
				BindFlags = BindFlags.ShaderResource,
				Usage = ResourceUsage.Immutable,
				CpuAccessFlags = CpuAccessFlags.None,
				Format = SharpDX.DXGI.Format.R8G8B8A8_UNorm,
				MipLevels = 1,
				OptionFlags = ResourceOptionFlags.None,
				SampleDescription = new SampleDescription(1, 0),
			};
			// An immutable texture must receive its data at creation; this one rectangle describes
			// the single mip level with the stream's pointer and its row pitch.
			DataRectangle[] rectangle = new[]
			{
				new DataRectangle(datastream.DataPointer, stride)
			};
			var texture = new Texture2D(devicein, t2ddesc, rectangle);
			// Direct3D copies the initial data while creating the texture, so the stream and the
			// WIC objects can be released here while the caller owns the returned texture.
			datastream.Dispose();
			formatconverter.Dispose();
			decoder.Dispose();
			imagingFactory.Dispose();
			return texture;
		}
        /// <summary>
        /// Handles the game keys: a and d shift the piece, s requests a drop, w queues a turn, q
        /// restarts the fall timer, e pauses it and r clears the grid.
        /// </summary>
        internal static void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // The move is tested on the shifted piece first: if any cube would hit a filled cell,
            // pos stays as it is. The row uses Math.Ceiling(Y), so between rows the test looks at
            // the lower row the piece is reaching; at Y = 3.4 it checks row x.y + 14.
            if (e.KeyChar == 'a')
            {
                // Moving past a side wall puts the column index outside Map's 0–9 range, and a
                // cube still above row 17 does the same with the row; the exception is caught
                // before pos changes, so the move is refused and logged.
                try
                {
                    //если блок не выходит за пределы стакана и рядом с ним нет блока
                    if (!Figures[5].Exists(x => Map[x.x + (pos - 1) + 4, x.y + 18 - Convert.ToInt16(Math.Ceiling(Y))]))
                    { pos--; }
                }
                catch (Exception ex) { Console.WriteLine("Spin check Message-" + ex.Message + Timer.ElapsedTicks); }
            }
            // Mirror of the a case, testing pos + 1.
            if (e.KeyChar == 'd')
            {
                try
                {
                    //если блок не выходит за пределы стакана и рядом с ним нет блока
                    if (!Figures[5].Exists(x => Map[x.x + (pos + 1) + 4, x.y + 18 - Convert.ToInt16(Math.Ceiling(Y))]))
                    { pos++; }
                }
                catch (Exception ex) { Console.WriteLine("Pose check Message-" + ex.Message + Timer.ElapsedTicks); }
            }
            if (e.KeyChar == 's')
            {
                // Only a flag; RenderFrame performs the drop on its next call.
                down = true;
            }
            // Several presses between frames add up; RenderFrame tries that many quarter turns and
            // then resets rot to 0.
            if (e.KeyChar == 'w')
            { rot++; }
            // Restart zeroes the elapsed ticks, which puts the falling piece back at the top on
            // the next frame.
            if (e.KeyChar == 'q')
            { Timer.Restart(); }
            // e stops the timer only while it runs; any other key, including e while stopped,
            // reaches the else branch and starts it again, so a pause lasts until the next key
            // press. Start has no effect on a running stopwatch.
            if (e.KeyChar == 'e' & Timer.IsRunning)
            { Timer.Stop(); }
            else
            { Timer.Start(); }
            // Clears only the landed blocks; the score and the falling piece stay as they are.
            if (e.KeyChar == 'r')
            { Map = new bool[10, 18]; }
        }
        //для игры
        static List<Cube>[] Figures;
        /// <summary>
        /// Read by RenderFrame, Fix, Points and the move checks, and replaced as a whole by the r
        /// key.
        /// </summary>
        static bool[,] Map;
        //для отображения счета
        static List<Cube>[] Display;
        //общие
        static int pos, next, rot, Score;
        /// <summary>
        /// Source of the falling height Y; the Stop and Restart around each landing reset it.
        /// </summary>
        static System.Diagnostics.Stopwatch Timer;
        static bool down;
        /// <summary>
        /// Y is the number of rows the piece has fallen, fractional between rows; Gamespeed is the
        /// tick count per row.
        /// </summary>
        static float Y, Gamespeed;
        //необходимо для вращения фигуры
        static List<Cube> Rotated;
        static Random random;
        //check if block can rotate or is ti another cubes nearby
        //if yes - rotation will be deleted
        //loop below draw all figures and update game state
        internal static void RenderFrame()
        {
            // Example: after 3,500,000 ticks Y is 3.5; the landing checks floor it to 3 while
            // drawing uses 3.5, so the piece moves smoothly but is tested row by row.
            Y = Timer.ElapsedTicks / Gamespeed;
            //очистка ренера и глубина
            context.ClearRenderTargetView(renderTargetView, Color.CornflowerBlue);
            // Depth is cleared to 1.0, the far value, so with the Less comparison every cube drawn
            // this frame can pass.
            context.ClearDepthStencilView(depthstencilview, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 1.0f, 0);
            //отображение игрового поля
            for (int x = 0; x <= 19; x++)
            {
                for (int y = 0; y <= 19; y++)
                {
                    // Wall cubes fill the 20×20 grid except four openings: the well at columns
                    // 1–10 and rows 1–18, matching Map's 10×18 cells; the next-piece box at 12–17
                    // × 12–17; and the two 3×5 digit boxes at columns 12–14 and 16–18, rows 6–10.
                    if (
                        (x < 1 | x > 10 | y < 1 | y > 18) &
                        (x < 12 | x > 17 | y < 12 | y > 17) &
                        (x < 12 | x > 14 | y < 6 | y > 10) &
                        (x < 16 | x > 18 | y < 6 | y > 10)
                        )
                    {
                        // Grid cell (x, y) is centred at (x - 9.5, y - 9.5), so the 20 cells span
                        // -9.5 to 9.5; z is 8.5 for every cube in the game.
                        shaderbuffer.Pos = new Vector4(x - 9.5f, y - 9.5f, 8.5f, 1.0f);
                        // Pos must be copied to the GPU before each Draw, or the cube would be
                        // drawn at the previous position.
                        context.UpdateSubresource(ref shaderbuffer, constantbuffer);
                        context.Draw(36, 0);
                    }
                }
            }
            //отображение счета для 2 разряда
            Display[Convert.ToInt16(Math.Floor(Score / 10f))].ForEach(DrawTensCube);
            //для 1 разряда
            Display[Convert.ToInt16(Score - (Math.Floor(Score / 10f)) * 10)].ForEach(DrawOnesCube);
            //отображение стакана фигур
            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 18; y++)
                {
                    if (Map[x, y])
                    {
                        // Map cell (i, j) is drawn at (i - 8.5, j - 8.5), which is border cell (i
                        // + 1, j + 1), inside the well opening, with row 0 at the bottom.
                        shaderbuffer.Pos = new Vector4(x - 8.5f, y - 8.5f, 8.5f, 1);
                        context.UpdateSubresource(ref shaderbuffer, constantbuffer);
                        context.Draw(36, 0);
                    }
                }
            }
            //отображение фигуры
            Figures[next].ForEach(DrawNextCube);
            // Each requested turn is tried on the current shape in turn; one that would hit a
            // block or leave the grid is dropped, since an out-of-range index throws inside Exists
            // and is caught, but the remaining turns are still tried.
            for (int j = 0; j < rot; j++)
            {
                Rotated.Clear();
                // AddRotatedCube maps each offset (x, y) to (y, -x), a clockwise quarter turn
                // about the offset origin; for example (1, 1) becomes (1, -1).
                Figures[5].ForEach(AddRotatedCube);
                //если блок не выйдет за стакан и рядом или на его месте не будет другого блока - вращаем
                try
                { if (!Rotated.Exists(x => Map[x.x + pos + 4, x.y + 18 - Convert.ToInt16(Math.Floor(Y))])) { Figures[5].Clear(); Figures[5].AddRange(Rotated); } }
                catch (Exception ex) { Console.WriteLine("Spin check Message-" + ex.Message + Timer.ElapsedTicks); }
            }
            // Pending turns are discarded whether or not they were accepted.
            rot = 0;
            //если просят опустить быстрее
            if (down)
            {
                // Hard drop: Y is snapped to a whole row and then raised one row per pass until
                // the landing test succeeds.
                Y = Convert.ToSingle(Math.Floor(Y));
                // The loop ends only through the break; the first cube's test x.y + 18 - Y <= 0
                // becomes true once Y is large enough, and it is checked before that cube's Map
                // lookup, so the loop stops even while lookups throw.
                while (true)
                {
                    try
                    {
                        //если ниже под собой блок - закрепляем блок в тех координатах, где находился, генерим новую фигуру - записываем 5-му
                        //второй гененирует следующую и так покругу
                        if (Figures[5].Exists(x => (x.y + 18 - Y) <= 0 || Map[x.x + pos + 4, x.y + 17 - Convert.ToInt16(Y)]))
                        {
                            // Landing sequence, also used by the normal fall below: stop the
                            // timer, write each cube into Map at its current row, make the preview
                            // shape the falling piece, pick a new preview and start again at shift
                            // 0 and height 0.
                            Timer.Stop();
                            // Fix has to run before Figures[5] is cleared, because it reads those
                            // cubes together with pos and Y.
                            Figures[5].ForEach(Fix);
                            Figures[5].Clear();
                            // Copies the entries of the preview list; later turns fill Figures[5]
                            // from Rotated, so the list in Figures[next] itself is never modified.
                            Figures[5].AddRange(Figures[next]);
                            next = random.Next(0, 5);
                            pos = 0;
                            // Runs after Fix so the rows completed by this piece are counted.
                            Points();
                            // Restart with Y set to 0 puts the new piece at the top, and clearing
                            // down limits the drop to one piece.
                            Timer.Restart();
                            Y = 0;
                            down = false;
                            break;
                        }
                    }
                    catch (Exception ex)
                    { Console.WriteLine("Collision check Message-" + ex.Message + Timer.ElapsedTicks); }
                    // Reached when the landing test fails or throws, so the next pass tests one
                    // row lower.
                    Y++;
                }
            }
            //если ниже под собой блок - закрепляем блок в тех координатах, где находился, генерим новую фигуру - записываем 5-му
            //второй гененирует следующую и так покругу
            {
                // Normal fall: a piece lands when any cube reaches row 0 or below, or the cell
                // directly under it is filled; with Y = 16 a cube at offset y = 0 sits in row 2
                // and checks row 1. While a cube is still above the grid, the lookup throws and is
                // logged, and no landing happens that frame.
                try
                {
                    if (Figures[5].Exists(x => (x.y + 18 - Convert.ToInt16(Math.Floor(Y)) <= 0 || Map[x.x + pos + 4, x.y + 17 - Convert.ToInt16(Math.Floor(Y))])))
                    {
                        Timer.Stop();
                        Figures[5].ForEach(Fix);
                        Figures[5].Clear();
                        Figures[5].AddRange(Figures[next]);
                        next = random.Next(0, 5);
                        pos = 0;
                        Points();
                        Timer.Restart();
                        Y = 0;
                    }
                }
                catch (Exception ex)
                { Console.WriteLine("Collision check Message-" + ex.Message + Timer.ElapsedTicks); }
            }
            // Drawn after the landing checks, so a piece that just landed already shows in the
            // grid and the new piece shows at the top.
            Figures[5].ForEach(DrawFallingCube);
            //обновляем и вывести всю графику
            swapchain.Present(0, PresentFlags.None);
        }
        //для отображения
        internal static void DrawTensCube(Cube x)
        {
            // Tens digit is Floor(Score / 10), so 47 gives 4; offset (x, y) goes to cell (x + 13,
            // y + 8), inside the left digit box at columns 12–14 and rows 6–10.
            shaderbuffer.Pos = new Vector4(x.x + 3.5f, x.y - 1.5f, 8.5f, 1);
            context.UpdateSubresource(ref shaderbuffer, constantbuffer);
            context.Draw(36, 0);
        }
        internal static void DrawOnesCube(Cube x)
        {
            // Ones digit is Score minus ten times the tens, so 47 gives 7; offsets go to cell (x +
            // 17, y + 8), the right digit box. Score is capped at 99, so both indices stay within
            // 0–9.
            shaderbuffer.Pos = new Vector4(x.x + 7.5f, x.y - 1.5f, 8.5f, 1);
            context.UpdateSubresource(ref shaderbuffer, constantbuffer);
            context.Draw(36, 0);
        }
        internal static void DrawNextCube(Cube x)
        {
            // Preview piece: offset (x, y) goes to cell (x + 14, y + 14), so offsets from -1 to 2
            // across and 0 to 1 up fit inside the 12–17 box.
            shaderbuffer.Pos = new Vector4(x.x + 4.5f, x.y + 4.5f, 8.5f, 1);
            context.UpdateSubresource(ref shaderbuffer, constantbuffer);
            context.Draw(36, 0);
        }
        internal static void AddRotatedCube(Cube x)
        {
            // This fills Rotated with the quarter-turned offsets. Rotated is cleared before each turn.
            Rotated.Add(new Cube(x.y, x.x * -1));
        }
        internal static void DrawFallingCube(Cube x)
        {
            // The same mapping as a Map cell at column x.x + pos + 4 and row x.y + 18 - Y, but
            // with the fractional Y so the piece slides between rows; with pos 0 the offsets -1 to
            // 2 fall in columns 3 to 6.
            shaderbuffer.Pos = new Vector4(x.x - 4.5f + pos, x.y + 9.5f - Y, 8.5f, 1);
            context.UpdateSubresource(ref shaderbuffer, constantbuffer);
            context.Draw(36, 0);
        }
        //фиксация фигуры в координатах при приземлении
        internal static void Fix(Cube x)
        {
            // Uses Math.Floor(Y), the same row the landing tests use, so the cube is stored in the
            // row it was tested in.
            Map[x.x + pos + 4, x.y + 18 - Convert.ToInt16(Math.Floor(Y))] = true;
        }
        /// <summary>
        /// Scans rows from the bottom; on a full row it adds a point, shifts every row above down
        /// by one, empties row 17 and calls itself to rescan from row 0. Example: rows 0 and 1
        /// full, row 1 drops into row 0, the rescan finds row 0 full again, and the score rises by
        /// 2.
        /// </summary>
        internal static void Points()
        {
            // filled counts the filled cells of one row and is reset after each row.
            int filled = 0;
            //подсчитать сколько блоков в каждой строке
            for (int j = 0; j < 18; j++)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (Map[i, j]) { filled++; }
                }
                //если в строке 10 блоков - счет +1 - удалить строку
                if (filled == 10)
                {
                    Score++;
                    // Capped at 99 because the score has two digits and Display holds only the
                    // digits 0–9.
                    if (Score > 99)
                    {
                        Score = 99;
                    }
                    // Each row is copied from the one above
                    // in ascending order, so every source row is read before it is overwritten.
                    for (int i = 0; i < 10; i++)
                    {
                        for (int j1 = j; j1 < 17; j1++)
                        {
                            Map[i, j1] = Map[i, j1 + 1];
                        }
                        // The top row has no row above it to copy, so it is emptied.
                        Map[i, 17] = false;
                    }
                    // The deepest recursive call finishes a full scan without finding a full row,
                    // so when the outer loop continues from j + 1 there is nothing left to clear.
                    Points();
                }
                filled = 0;
            }
        }
    }
}
