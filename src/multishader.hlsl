// ShaderBuffer in Support.cs, in its order: 144 bytes.
cbuffer ShaderBuffer : register(b0)
{
    matrix ModelRot;
    float4 Pos;
    matrix CameraRot;
};

Texture2D Texture : register(t0);
SamplerState Sampler : register(s0);

// VertexUV in Support.cs.
struct VertexUV
{
    float4 Position : SV_Position;
    float4 Color : COLOR;
    float2 UV : TEXCOORD;
};

// The cube is moved to Pos; the 20 x 20 cells around the origin fill the view, and depth stays in 0..1
// with the face at z = -0.5 the nearest.
VertexUV VMain(VertexUV input)
{
    VertexUV output = input;
    float4 position = input.Position + float4(Pos.xyz, 0);
    output.Position = float4(position.x / 10, position.y / 10, (position.z + 10) / 20, 1);
    return output;
}

float4 PMain(VertexUV input) : SV_Target
{
    return Texture.Sample(Sampler, input.UV) * input.Color;
}
