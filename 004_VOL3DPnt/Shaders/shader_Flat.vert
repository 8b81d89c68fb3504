#version 330 core
in vec3 aPosition;
in vec3 aColor;
uniform mat4 model;
uniform mat4 view;
uniform mat4 projection;
out vec3 ourColor;
void main()
{
    gl_Position = vec4(aPosition, 1.0) * model * view * projection;
    ourColor = aColor;
}
