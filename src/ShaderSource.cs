using System.IO;

namespace AstralGamingMat
{
    class ShaderSource
    {
        static string version = "#version 400" + "\r\n" +
        "#define SPLAT_OVERLAP 2" + "\r\n" +
        "#define SPLAT_POWER 2" + "\r\n";

        static string vertex_main = @"
uniform int vertex_mode; // 0 = uv based on position, 1 = measure tool (uv provided), 2 = screen space (uv provided)
uniform int splat_mode;
uniform float time;
uniform int wire_mode;

uniform mat4 projection_matrix;
uniform mat4 view_matrix;
uniform mat4 model_matrix;

/* layout (location = 0) */ in vec3 in_position;
/* layout (location = 1) */ in vec2 in_uv;
/* layout (location = 2) */ in vec3 origin_offset;
/* layout (location = 3) */ in float viz;

out vec2 vTextureCoord;
out float texture_scale;
out float vVisibility;
out vec2 vSplatVector;
out float wire_threshold;
out vec3 vertex;

void main(void)
{
    vVisibility = viz;
    vertex = in_position;
    wire_threshold = wire_mode * step(0.5, float(gl_VertexID)); // This is used to render wireframe on a single pass.  I can do it this way because of how my grid geometry is structured  


    if (splat_mode == 1)
    {
        vertex *= SPLAT_OVERLAP;
        vSplatVector = vertex.xy;
        wire_threshold *= SPLAT_OVERLAP;
    }

    texture_scale = 1;
    if (vertex_mode == 1) // World Position with UV
    {
        vertex += origin_offset;
        gl_Position = projection_matrix * view_matrix * model_matrix * vec4(vertex, 1);
        vTextureCoord = in_uv;
    }
    else if (vertex_mode == 2) // Screen position with UV
    {
        gl_Position = vec4(vertex, 1);
        vTextureCoord = in_uv;
    }
    else if (vertex_mode == 3) // World Position with UV spinning around origin
    {
        mat4 rotationMatrix = mat4(cos(-time), -sin(-time), 0.0, 0.0,
                                   sin(-time), cos(-time), 0.0, 0.0,
                                   0.0, 0.0, 1.0, 0.0,
                                   0.0, 0.0, 0.0, 1.0);  


        vec4 p = vec4(vertex, 1) * rotationMatrix;

        gl_Position = projection_matrix * view_matrix * model_matrix * p;
        vTextureCoord = in_uv;
    }
    else if (vertex_mode == 4) // World position, pulsed. UV = world position XY 
    {
        float s = 1.25;
        s = abs(sin(2*time) * (s-1)) + 1;
        vertex = vertex*s + origin_offset;
        gl_Position = projection_matrix * view_matrix * model_matrix * vec4(vertex,1);
        vTextureCoord = vertex.xy;
    }
    else if (vertex_mode == 5)  // World position.   UV = world position before translation
    { 
        vTextureCoord = vertex.xy;
        vertex += origin_offset;
        gl_Position = projection_matrix * view_matrix * model_matrix * vec4(vertex,1);
        texture_scale = 0.25;
    }
    else  // World position.   UV = world position
    { 
        vertex += origin_offset;
        gl_Position = projection_matrix * view_matrix * model_matrix * vec4(vertex,1);
        vTextureCoord = vertex.xy;

        texture_scale = 0.25;
    }
}
";

        static string fragment_main = @"
uniform mat4 view_matrix;
uniform sampler2D texture_sampler;
uniform vec4 basic_color;
uniform vec4 wire_color;
uniform float time; // in seconds
uniform float fade_start_time; // in seconds
uniform int texture_mode;
uniform float texture_aspect;
uniform float view_aspect;
uniform int splat_mode;
uniform float wire_cutoff;

in vec2 vTextureCoord;
in float texture_scale;
in float vVisibility;
in vec2 vSplatVector;
in float wire_threshold;
in vec3 vertex;

/* layout (location = 0) */ out vec4 fragment_color;

void main()
{
    float splatOpacity = 1;
    if (splat_mode == 1)
    {
    //    splatOpacity = clamp(0.5 + (0.5/SPLAT_OVERLAP) + length(vSplatVector)*(-0.5/SPLAT_OVERLAP),0,1);
        splatOpacity = clamp(1.0 - pow(length(vSplatVector)/SPLAT_OVERLAP,SPLAT_POWER),0,1);
    }

    if (texture_mode == 0) // Use active color
    {
        fragment_color = basic_color;
    }
    else if (texture_mode == 1) // Use active texture, tint by basic color
    {
        fragment_color = basic_color * texture2D(texture_sampler, vTextureCoord * texture_scale); 
    }
    else if (texture_mode == 2) // Procedural water
    {
        float time_scale = 0.35;
    //    int octaves = 3;
    //    vec3 height0 = water_height(vTextureCoord, time, octaves);
    //    vec3 height1 = water_height(vTextureCoord+vec2(0.1,0), time, octaves);
    //    vec3 height2 = water_height(vTextureCoord+vec2(0,0.1), time, octaves);
    //    vec3 surface_normal = normalize(cross(height1-height0, height2-height0));

        vec2 g1;
        float n1 = srdnoise(vTextureCoord, time_scale*time, g1);
        vec3 surface_normal = normalize(vec3(g1, 8));

        vec4 to_camera_vec4 = view_matrix * vec4(vTextureCoord, 0, 1) * -1.0;
        vec3 to_camera = normalize(to_camera_vec4.xyz);

        vec3 reflect_vector = normalize(reflect(-to_camera,surface_normal));
        vec3 to_sun = normalize(vec3(-7.5, 7.5, 10) );
        vec3 refract_vector = normalize(refract(-to_camera,surface_normal, 0.7));
        vec2 refract_pos = (refract_vector.xy * (-1 / refract_vector.z) + vTextureCoord) * texture_scale;

        float spec_contrib = clamp(dot(to_sun, reflect_vector), 0.0, 1.0);
        spec_contrib = pow(spec_contrib, 40);
        float diff_contrib = clamp(dot(to_sun, surface_normal) * 0.1 + 0.25, 0, 1);// * 0.50 + 0.25;
        
        vec3 ambient = vec3(0.20,0.25,0.55);
        vec3 diffuse = texture2D(texture_sampler, refract_pos).xyz;
        vec3 specular = vec3(1,1,1);

        fragment_color = vec4(specular * spec_contrib + (diffuse * diff_contrib + (ambient*(1-diff_contrib))*(1-spec_contrib)),1);
    }
    else if (texture_mode == 3) // Procedural fire
    {
        // Procedural Fire texture 
        vec3 vTexCoord3D  = vec3(vTextureCoord*0.5, time*0.25);
        float n = abs(snoise(vTexCoord3D));
        n += 0.5 * abs(snoise(vTexCoord3D * 2.0));
        n += 0.25 * abs(snoise(vTexCoord3D * 4.0));
        n += 0.125 * abs(snoise(vTexCoord3D * 8.0));
  
        fragment_color = vec4(vec3(1.5-n, 1.0-n, 0.5-n), 1.0);
    }
    else if (texture_mode == 4) // Procedural 'mystical/magic effect'
    {
        // Flow texture, not sure how to use it yet
        vec2 g1, g2;
        vec2 p = vTextureCoord * 0.5;
        float time_scale = 0.5;
        float n1 = srdnoise(p*0.5, 0.2*time_scale*time, g1);
        float n2 = srdnoise(p*2.0 + g1*0.5, 0.51*time_scale*time, g2);
        float n3 = srdnoise(p*4.0 + g1*0.5 + g2*0.25, 0.77*time_scale*time, g2);
        fragment_color = vec4(vec3(0.4, 0.1, 0.9) + vec3(n1+0.75*n2+0.5*n3), 1.0);
    }
    else if (texture_mode == 5) // Threat area
    {
        float theta = acos(dot(normalize(vTextureCoord), vec2(1,0)));
        if (vTextureCoord.y < 0) theta = 6.2831853-theta;
        float alpha = 0.5 * cos(10*time + 30 * theta) + 0.5;
        fragment_color = basic_color;
        fragment_color.w = alpha;
    }
    else if (texture_mode == 6) // Fading splash screen - Use active color to tint active texture
    {
        fragment_color = basic_color * texture2D(texture_sampler, vTextureCoord); 
        fragment_color.w *= clamp( 3 + 3*(fade_start_time - time), 0, 1);
    }
    else if (texture_mode == 7) // Measure tool
    {
        fragment_color = basic_color;
    }
    else if (texture_mode == 8) // Procedural Sky texture
    {
        vec3 sky_vector = vec3(vTextureCoord * 0.1 + vec2(time*0.05, time * 0.02),time*0.05);
        float noise_val = 0;
        int iterations = 4;
        for (int o = 0; o < iterations; o++)
        {
            float octave = pow(2.0,float(o));
            noise_val = noise_val + snoise(sky_vector * octave)/octave;
        }

        noise_val = noise_val * 0.5 + 0.5;

        vec3 cloud_color = vec3(1,1,1);
        vec3 sky_color = vec3(0.5, 0.5, 1);
        vec3 mixed_color = mix(sky_color, cloud_color, smoothstep(0.0, 1.0, noise_val));
        fragment_color = vec4(mixed_color, 1.0);
    }
    else if (texture_mode == 9) // Logo splash screen - Use active color to tint active texture
    {
        float uv_zoom_out = 2;
        float uv_adjust = -0.5 * (uv_zoom_out-1.0);
        vec2 uv = vec2(((vTextureCoord.x * uv_zoom_out) + uv_adjust), ((vTextureCoord.y * uv_zoom_out) + uv_adjust) * texture_aspect / view_aspect );
        if ((uv.x < 0) || (uv.x > 1) || (uv.y < 0) || (uv.y > 1)) 
            fragment_color = vec4(0,0,0,0);
        else
            fragment_color = basic_color * texture2D(texture_sampler, uv); 

        float e_time = time - fade_start_time;
        if (e_time > 5) fragment_color.w = 0;
        else if (e_time < 1) fragment_color.w *= smoothstep(0.0, 1.0, e_time);
        else if (e_time > 4.0) fragment_color.w *= smoothstep(1.0, 0.0, e_time - 4.0);
    }
    else if (texture_mode == 10) // Splash background color
    {
        fragment_color = basic_color; 
        float e_time = time - fade_start_time;
        if (e_time > 5) fragment_color.w = 0;
        else if (e_time < 1) fragment_color.w *= smoothstep(0.0, 1.0, e_time);
        else if (e_time > 4.0) fragment_color.w *= smoothstep(1.0, 0.0, e_time - 4.0);
    }
    else if (texture_mode == 11) // flagstone pattern
    {
        vec3 height0 = cobble_height(vTextureCoord);
        vec3 height1 = cobble_height(vTextureCoord+vec2(0.1,0));
        vec3 height2 = cobble_height(vTextureCoord+vec2(0,0.1));
        vec3 surface_normal = normalize(cross(height1-height0, height2-height0));

        vec4 to_camera_vec4 = view_matrix * vec4(vTextureCoord,0, 1) * -1.0;
        vec3 to_camera = normalize(to_camera_vec4.xyz);

        vec3 reflect_vector = normalize(reflect(-to_camera,surface_normal));
        vec3 to_sun = normalize(vec3(-10, 10, 10));

        float spec_contrib = clamp(dot(to_sun, reflect_vector), 0.0, 1.0);
        spec_contrib = clamp(pow(spec_contrib, 4) - 0.2,0.0,1.0) * 0.25;
        float diff_contrib = clamp(dot(to_sun, surface_normal)* 0.25 + 0.75, 0.0, 1.0);// * 0.50 + 0.25;

        vec3 ambient = vec3(0.1,0.1,0.1);
        vec3 diffuse = texture2D(texture_sampler, vTextureCoord*texture_scale*2.0).xyz;
        vec3 specular = vec3(1,1,1);
        fragment_color = vec4(specular * spec_contrib + (diffuse * diff_contrib + (ambient*(1-diff_contrib))*(1-spec_contrib)),1);
    }
    else if (texture_mode == 12) // light source 'icon'
    {
        // Procedural Fire texture 
        vec3 vTexCoord3D  = vec3(vertex.xy, time);
        float n = abs(snoise(vTexCoord3D));
        n += 0.5 * abs(snoise(vTexCoord3D * 2.0));
        n += 0.25 * abs(snoise(vTexCoord3D * 4.0));
        n += 0.125 * abs(snoise(vTexCoord3D * 8.0));
        n -= 0.25;
  
        fragment_color = vec4(vec3(1.5-n, 1.0-n, 0.5-n), 1.0 - 1.5 * length(vTextureCoord));
    }
    else
    {
        fragment_color = vec4(0.5, 0.5, 0.5, 0.5);
    }

    float adjusted_wire_threshold = 1.0 - abs(wire_threshold-1.0);
    float wire_mix = smoothstep(0,1, ((adjusted_wire_threshold - 1) / (1-wire_cutoff)) + 1);
    fragment_color = mix(fragment_color, wire_color, wire_mix);
    fragment_color.w *= vVisibility * splatOpacity;
}

";

        static string water_functions = @"

vec3 water_height(vec2 pos, float t0, int octaves_of_noise)
{
    float time_scale = 0.2;
    vec3 noise_seed = vec3(pos,t0*time_scale);
    noise_seed.x -= t0*time_scale * 0.5;
    float noise_val = 0;
    for (int o=0; o < octaves_of_noise; o++)
    {
        float octave = pow(2.0,float(o));
        noise_val = noise_val + snoise(noise_seed * octave)/(2*octave);
    }

    vec3 surface_vector = vec3(pos, noise_val * 0.2);
    return(surface_vector);
}
";

        static string cobble_functions = @"

vec3 cobble_height(vec2 pos)
{
    vec2 F = cellular(pos * 2);
    float n = smoothstep(0,1,clamp(2.5*(F.y-F.x) + 0.3,0,1));
    vec3 surface_vector = vec3(pos, n);
    return(surface_vector);
}
";


        static string noiseFunction3D = @"
        //
        // Description : Array and textureless GLSL 2D/3D/4D simplex 
        //               noise functions.
        //      Author : Rowan Pell, Ashima Arts.
        //  Maintainer : rwp
        //     Lastmod : 20110822 (rwp)
        //     License : Copyright (C) 2011 Ashima Arts. All rights reserved.
        //               Distributed under the MIT License. See LICENSE file.
        //               https://github.com/ashima/webgl-noise
        // 

        vec3 mod289(vec3 x)
        {
            return x - floor(x * (1.0 / 289.0)) * 289.0;
        }

        vec4 mod289(vec4 x)
        {
            return x - floor(x * (1.0 / 289.0)) * 289.0;
        }

        vec4 permute(vec4 x)
        {
            return mod289(((x * 34.0) + 1.0) * x);
        }

        vec4 taylorInvSqrt(vec4 r)
        {
            return 1.79284291400159 - 0.85373472095314 * r;
        }

        float snoise(vec3 v)
        {
            const vec2 C = vec2(1.0 / 6.0, 1.0 / 3.0);
            const vec4 D = vec4(0.0, 0.5, 1.0, 2.0);

            // First corner
            vec3 i = floor(v + dot(v, C.yyy));
            vec3 x0 = v - i + dot(i, C.xxx);

            // Other corners
            vec3 g = step(x0.yzx, x0.xyz);
            vec3 l = 1.0 - g;
            vec3 i1 = min(g.xyz, l.zxy);
            vec3 i2 = max(g.xyz, l.zxy);

            //   x0 = x0 - 0.0 + 0.0 * C.xxx;
            //   x1 = x0 - i1  + 1.0 * C.xxx;
            //   x2 = x0 - i2  + 2.0 * C.xxx;
            //   x3 = x0 - 1.0 + 3.0 * C.xxx;
            vec3 x1 = x0 - i1 + C.xxx;
            vec3 x2 = x0 - i2 + C.yyy; // 2.0*C.x = 1/3 = C.y
            vec3 x3 = x0 - D.yyy;      // -1.0+3.0*C.x = -0.5 = -D.y

            // Permutations
            i = mod289(i);
            vec4 p = permute(permute(permute(
                       i.z + vec4(0.0, i1.z, i2.z, 1.0))
                     + i.y + vec4(0.0, i1.y, i2.y, 1.0))
                     + i.x + vec4(0.0, i1.x, i2.x, 1.0));

            // Gradients: 7x7 points over a square, mapped onto an octahedron.
            // The ring size 17*17 = 289 is close to a multiple of 49 (49*6 = 294)
            float n_ = 0.142857142857; // 1.0/7.0
            vec3 ns = n_ * D.wyz - D.xzx;

            vec4 j = p - 49.0 * floor(p * ns.z * ns.z);  //  mod(p,7*7)

            vec4 x_ = floor(j * ns.z);
            vec4 y_ = floor(j - 7.0 * x_);    // mod(j,N)

            vec4 x = x_ * ns.x + ns.yyyy;
            vec4 y = y_ * ns.x + ns.yyyy;
            vec4 h = 1.0 - abs(x) - abs(y);

            vec4 b0 = vec4(x.xy, y.xy);
            vec4 b1 = vec4(x.zw, y.zw);

            //vec4 s0 = vec4(lessThan(b0,0.0))*2.0 - 1.0;
            //vec4 s1 = vec4(lessThan(b1,0.0))*2.0 - 1.0;
            vec4 s0 = floor(b0) * 2.0 + 1.0;
            vec4 s1 = floor(b1) * 2.0 + 1.0;
            vec4 sh = -step(h, vec4(0.0));

            vec4 a0 = b0.xzyw + s0.xzyw * sh.xxyy;
            vec4 a1 = b1.xzyw + s1.xzyw * sh.zzww;

            vec3 p0 = vec3(a0.xy, h.x);
            vec3 p1 = vec3(a0.zw, h.y);
            vec3 p2 = vec3(a1.xy, h.z);
            vec3 p3 = vec3(a1.zw, h.w);

            //Normalise gradients
            vec4 norm = taylorInvSqrt(vec4(dot(p0, p0), dot(p1, p1), dot(p2, p2), dot(p3, p3)));
            p0 *= norm.x;
            p1 *= norm.y;
            p2 *= norm.z;
            p3 *= norm.w;

            // Mix final noise value
            vec4 m = max(0.6 - vec4(dot(x0, x0), dot(x1, x1), dot(x2, x2), dot(x3, x3)), 0.0);
            m = m * m;
            return 42.0 * dot(m * m, vec4(dot(p0, x0), dot(p1, x1),
                                          dot(p2, x2), dot(p3, x3)));
        }";


        static string flowNoise = @"
//
// GLSL implementation of 2D flow noise as presented
// by Ken Perlin and Fabrice Neyret at Siggraph 2001.
// (2D simplex noise with analytic derivatives and
// in-plane rotation of generating gradients,
// in a fractal sum where higher frequencies are
// displaced (advected) by lower frequencies in the
// direction of their gradient. For details, please
// refer to the 2001 paper Flow Noise by Perlin and Neyret.)
//
// Author: Marten Lund (marten.lund@mail.example)
// Distributed under the terms of the MIT license.
// See LICENSE file for details.
// 

// Helper constants
#define F2 0.366025403
#define G2 0.211324865
#define K 0.0243902439 // 1/41

// Permutation polynomial
float permute(float x) {
  return mod((34.0 * x + 1.0)*x, 289.0);
}

// Gradient mapping with an extra rotation.
vec2 grad2(vec2 p, float rot) {
#if 1
// Map from a line to a diamond such that a shift maps to a rotation.
  float u = permute(permute(p.x) + p.y) * K + rot; // Rotate by shift
  u = 4.0 * fract(u) - 2.0;
  return vec2(abs(u)-1.0, abs(abs(u+1.0)-2.0)-1.0);
#else
#define TWOPI 6.28318530718
// For more isotropic gradients, sin/cos can be used instead.
  float u = permute(permute(p.x) + p.y) * K + rot; // Rotate by shift
  u = fract(u) * TWOPI;
  return vec2(cos(u), sin(u));
#endif
}

float srdnoise(in vec2 P, in float rot, out vec2 grad) {

  // Transform input point to the skewed simplex grid
  vec2 Ps = P + dot(P, vec2(F2));

  // Round down to simplex origin
  vec2 Pi = floor(Ps);

  // Transform simplex origin back to (x,y) system
  vec2 P0 = Pi - dot(Pi, vec2(G2));

  // Find (x,y) offsets from simplex origin to first corner
  vec2 v0 = P - P0;

  // Pick (+x, +y) or (+y, +x) increment sequence
  vec2 i1 = (v0.x > v0.y) ? vec2(1.0, 0.0) : vec2 (0.0, 1.0);

  // Determine the offsets for the other two corners
  vec2 v1 = v0 - i1 + G2;
  vec2 v2 = v0 - 1.0 + 2.0 * G2;

  // Wrap coordinates at 289 to avoid float precision problems
  Pi = mod(Pi, 289.0);

  // Calculate the circularly symmetric part of each noise wiggle
  vec3 t = max(0.5 - vec3(dot(v0,v0), dot(v1,v1), dot(v2,v2)), 0.0);
  vec3 t2 = t*t;
  vec3 t4 = t2*t2;

  // Calculate the gradients for the three corners
  vec2 g0 = grad2(Pi, rot);
  vec2 g1 = grad2(Pi + i1, rot);
  vec2 g2 = grad2(Pi + 1.0, rot);

  // Compute noise contributions from each corner
  vec3 gv = vec3(dot(g0,v0), dot(g1,v1), dot(g2,v2)); // ramp: g dot v
  vec3 n = t4 * gv;  // Circular kernel times linear ramp

  // Compute partial derivatives in x and y
  vec3 temp = t2 * t * gv;
  vec3 gradx = temp * vec3(v0.x, v1.x, v2.x);
  vec3 grady = temp * vec3(v0.y, v1.y, v2.y);
  grad.x = -8.0 * (gradx.x + gradx.y + gradx.z);
  grad.y = -8.0 * (grady.x + grady.y + grady.z);
  grad.x += dot(t4, vec3(g0.x, g1.x, g2.x));
  grad.y += dot(t4, vec3(g0.y, g1.y, g2.y));
  grad *= 40.0;

  // Add contributions from the three corners and return
  return 40.0 * (n.x + n.y + n.z);
}
";

        static string cellNoise = @"
// Cellular noise (Worley noise) in 2D in GLSL.
// Copyright (c) Marten Lund 2011-04-19. All rights reserved.
// This code is released under the conditions of the MIT license.
// See LICENSE file for details.

// Permutation polynomial: (34x^2 + x) mod 289
vec3 cell_permute(vec3 x) {
  return mod((34.0 * x + 1.0) * x, 289.0);
}

// Cellular noise, returning F1 and F2 in a vec2.
// Standard 3x3 search window for good F1 and F2 values
vec2 cellular(vec2 P) {
#define cell_K 0.142857142857 // 1/7
#define cell_Ko 0.428571428571 // 3/7
#define jitter 1.0 // Less gives more regular pattern
	vec2 Pi = mod(floor(P), 289.0);
 	vec2 Pf = fract(P);
	vec3 oi = vec3(-1.0, 0.0, 1.0);
	vec3 of = vec3(-0.5, 0.5, 1.5);
	vec3 px = cell_permute(Pi.x + oi);
	vec3 p = cell_permute(px.x + Pi.y + oi); // p11, p12, p13
	vec3 ox = fract(p*cell_K) - cell_Ko;
	vec3 oy = mod(floor(p*cell_K),7.0)*cell_K - cell_Ko;
	vec3 dx = Pf.x + 0.5 + jitter*ox;
	vec3 dy = Pf.y - of + jitter*oy;
	vec3 d1 = dx * dx + dy * dy; // d11, d12 and d13, squared
	p = cell_permute(px.y + Pi.y + oi); // p21, p22, p23
	ox = fract(p*cell_K) - cell_Ko;
	oy = mod(floor(p*cell_K),7.0)*cell_K - cell_Ko;
	dx = Pf.x - 0.5 + jitter*ox;
	dy = Pf.y - of + jitter*oy;
	vec3 d2 = dx * dx + dy * dy; // d21, d22 and d23, squared
	p = cell_permute(px.z + Pi.y + oi); // p31, p32, p33
	ox = fract(p*cell_K) - cell_Ko;
	oy = mod(floor(p*cell_K),7.0)*cell_K - cell_Ko;
	dx = Pf.x - 1.5 + jitter*ox;
	dy = Pf.y - of + jitter*oy;
	vec3 d3 = dx * dx + dy * dy; // d31, d32 and d33, squared
	// Sort out the two smallest distances (F1, F2)
	vec3 d1a = min(d1, d2);
	d2 = max(d1, d2); // Swap to keep candidates for F2
	d2 = min(d2, d3); // neither F1 nor F2 are now in d3
	d1 = min(d1a, d2); // F1 is now in d1
	d2 = max(d1a, d2); // Swap to keep candidates for F2
	d1.xy = (d1.x < d1.y) ? d1.xy : d1.yx; // Swap if smaller
	d1.xz = (d1.x < d1.z) ? d1.xz : d1.zx; // F1 is in d1.x
	d1.yz = min(d1.yz, d2.yz); // F2 is now not in d2.yz
	d1.y = min(d1.y, d1.z); // nor in  d1.z
	d1.y = min(d1.y, d2.x); // F2 is in d1.y, we're done.
	return sqrt(d1.xy);
}

/*
Implementation as:
    vec2 F = cellular(vTexCoord2D.xy);
	float facets = 0.1+(F.y-F.x);
	float dots = smoothstep(0.05, 0.1, F.x);
	float n = facets * dots;
	gl_FragColor = vec4(n, n, n, 1.0);
*/
";

        static public string vertex = version +flowNoise + vertex_main;

        static public string fragment = version + noiseFunction3D + flowNoise + cellNoise + water_functions + cobble_functions + fragment_main;

        static public void WriteToFile()
        {
            string vertexPath = @"C:\glsl\agm_vertex.glsl";
            string fragmentPath = @"C:\glsl\agm_fragment.glsl";

            File.WriteAllText(vertexPath, vertex);
            File.WriteAllText(fragmentPath, fragment);


        }

    }
}
